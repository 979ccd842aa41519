/*
 * Order request. Through BaseEntity.Json it serializes in camelCase, with ProductDetails as a
 * productDetails list and Payer as a nested payer object. Every value, amounts included, is a
 * string. Null properties serialize as null and add nothing to the joined values.
 */
using System.Collections.Generic;

namespace com.caltazo.entity
{
    public class OrderEntity : BaseEntity
    {
        public string MerchantId { get; set; }
        public string RequestId { get; set; }
        public string PartnerId { get; set; }
        public string OrderAmount { get; set; }
        public string OrderCurrency { get; set; }
        public string NotifyUrl { get; set; }
        public string CallbackUrl { get; set; }
        public string Remark { get; set; }
        public string PaymentModeCode { get; set; }
        public string AuthCode { get; set; }
        public string AppId { get; set; }
        public string OpenId { get; set; }
        public string SplitMark { get; set; }
        public string ClientIp { get; set; }
        public string Timeout { get; set; }
        public string MerchantUserId { get; set; }
        public string BindCardId { get; set; }
        public string ReportSerialNo { get; set; }
        public string ReportTerminalNo { get; set; }
        public string LimitAccType { get; set; }
        public string SubsidyMark { get; set; }
        public string SubsidyAmount { get; set; }
        public string NeedOpenLink { get; set; }
        /// <summary>
        /// The nested lists and objects are part of the JSON that is signed and encrypted.
        /// </summary>
        public List<ProductDetail> ProductDetails { get; set; }
        public Payer Payer { get; set; }
    }
}
