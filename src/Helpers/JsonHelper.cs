/*
 * Turns objects into indented JSON text and back with Newtonsoft.Json, using matching settings on
 * both sides: reference loops are skipped instead of raising an error, and the same contract
 * resolver type is used, so text written by Serialize is read back with the same contracts.
 */
using System.Collections.Generic;
using NHibernate.Proxy;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace ZalmeTra.App.Helpers
{
    public class JsonHelper
    {
        public static string Serialize(object value)
        {
            var converters = new List<JsonConverter>();

            // A new settings object and resolver are built on every call, so calls share no state.
            var jsonSettings = new JsonSerializerSettings
                                   {
                                       ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                       ContractResolver = new NHibernateContractResolver(),
                                       Converters = converters
                                   };

            // Output is indented; dates are written as ISO 8601 text, which Deserialize reads.
            return JsonConvert.SerializeObject(value, Formatting.Indented, jsonSettings);
        }

        public static T Deserialize<T>(string value)
        {
            // Reads dates as the ISO 8601 text that Serialize writes.
            var converters = new List<JsonConverter> { new IsoDateTimeConverter() };

            // These settings must stay in step with those in Serialize, or text it writes may not
            // read back the same way.
            var jsonSettings = new JsonSerializerSettings
                                   {
                                       ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                       ContractResolver = new NHibernateContractResolver(),
                                       Converters = converters
                                   };

            return JsonConvert.DeserializeObject<T>(value, jsonSettings);
        }
    }
}
