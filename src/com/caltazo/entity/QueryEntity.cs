/*
 * Query request carrying only the three identifiers.
 */
namespace com.caltazo.entity
{
    public class QueryEntity : BaseEntity
    {
        public string MerchantId { get; set; }
        public string RequestId { get; set; }
        public string PartnerId { get; set; }
    }
}
