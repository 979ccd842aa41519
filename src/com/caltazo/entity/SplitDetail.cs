/*
 * One merchant and its share in splitDetails.
 */
namespace com.caltazo.entity
{
    public class SplitDetail
    {
        public string MerchantId { get; set; }
        public string Amount { get; set; }
    }
}
