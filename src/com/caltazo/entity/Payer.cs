/*
 * Payer details nested in an order as its payer object.
 */
namespace com.caltazo.entity
{
    public class Payer
    {
        public string Name { get; set; }
        public string PhoneNum { get; set; }
        public string IdType { get; set; }
        public string IdNum { get; set; }
        public string BankCardNum { get; set; }
        public string Email { get; set; }
    }
}
