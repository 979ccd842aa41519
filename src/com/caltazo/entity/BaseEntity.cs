using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace com.caltazo.entity
{
    /// <summary>
    /// A request to the gateway: its signature, and the JSON that is signed and encrypted.
    /// </summary>
    public abstract class BaseEntity
    {
        public string Hmac { get; set; }

        // Properties are named in camelCase, as the form fields are.
        [JsonIgnore]
        public string Json
        {
            get { return JsonConvert.SerializeObject(this, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() }); }
        }
    }
}
