using Newtonsoft.Json.Linq;

namespace com.caltazo.response
{
    /// <summary>
    /// The body of the gateway's reply: Data is the encrypted reply that its field data carries.
    /// </summary>
    public class EncryptedResponse
    {
        public EncryptedResponse(string body)
        {
            Data = (string)JObject.Parse(body)["data"];
        }

        public string Data { get; private set; }
    }
}
