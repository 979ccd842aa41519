using Newtonsoft.Json.Linq;

namespace com.caltazo.response
{
    /// <summary>
    /// The body of the gateway's reply: Data is the encrypted reply that its field data carries.
    /// </summary>
    public class PayResponse1
    {
        public PayResponse1(string body)
        {
            Data = (string)JObject.Parse(body)["data"];
        }

        public string Data { get; private set; }
    }
}
