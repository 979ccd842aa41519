/*
 * Refund request for the order named by OrderId. RefundCollectDetail serializes as a camelCase
 * list, and its values are part of the JSON that is signed and encrypted. All amounts are strings.
 */
using System.Collections.Generic;

namespace com.caltazo.entity
{
    public class RefundEntity : BaseEntity
    {
        public string MerchantId { get; set; }
        public string RequestId { get; set; }
        public string PartnerId { get; set; }
        public string Amount { get; set; }
        public string OrderId { get; set; }
        public string NotifyUrl { get; set; }
        public string IsCollect { get; set; }
        public string Remark { get; set; }
        public string RefundSubsidy { get; set; }
        public string SubsidyMoney { get; set; }
        public List<RefundCollectDetail> RefundCollectDetail { get; set; }
    }
}
