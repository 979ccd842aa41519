/*
 * One merchant and amount in refundCollectDetail.
 */
namespace com.caltazo.entity
{
    public class RefundCollectDetail
    {
        public string MerchantId { get; set; }
        public string Amount { get; set; }
    }
}
