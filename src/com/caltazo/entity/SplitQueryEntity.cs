/*
 * Query of one split, named by SubSplitRequestId, under the three identifiers.
 */
namespace com.caltazo.entity
{
    public class SplitQueryEntity : BaseEntity
    {
        public string MerchantId { get; set; }
        public string RequestId { get; set; }
        public string PartnerId { get; set; }
        public string SubSplitRequestId { get; set; }
    }
}
