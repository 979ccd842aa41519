/*
 * Split request for an existing order. TotalSplitAmount and each SplitDetails amount are sent as
 * strings.
 */
using System.Collections.Generic;

namespace com.caltazo.entity
{
    public class SplitOrderEntity : BaseEntity
    {
        public string MerchantId { get; set; }
        public string RequestId { get; set; }
        public string PartnerId { get; set; }
        public string OrderId { get; set; }
        public string TotalSplitAmount { get; set; }
        public string NotifyUrl { get; set; }
        public List<SplitDetail> SplitDetails { get; set; }
    }
}
