/*
 * Parses the decrypted reply and keeps status, redirectUrl and hmac. A missing field leaves its
 * property null, and text that is not a JSON object throws when it is parsed.
 */
using Newtonsoft.Json.Linq;

namespace com.caltazo.response
{
    /// <summary>
    /// The decrypted reply of the gateway.
    /// </summary>
    public class PayResponse
    {
        public PayResponse(string json)
        {
            JObject obj = JObject.Parse(json);
            Status = (string)obj["status"];
            RedirectUrl = (string)obj["redirectUrl"];
            Hmac = (string)obj["hmac"];
        }

        public string Status { get; private set; }

        public string RedirectUrl { get; private set; }

        public string Hmac { get; private set; }
    }
}
