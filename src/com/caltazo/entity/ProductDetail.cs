/*
 * One item of an order's productDetails list.
 */
namespace com.caltazo.entity
{
    public class ProductDetail
    {
        public string Name { get; set; }
        public string Quantity { get; set; }
        public string Amount { get; set; }
    }
}
