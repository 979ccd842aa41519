using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.caltazo
{
    public class GetValue
    {
        // The object's values in their order; those of nested objects and arrays stand in place.
        public static List<string> GetValues(JObject obj)
        {
            return obj.Descendants().OfType<JValue>().Select(v => v.ToString()).ToList();
        }
    }
}
