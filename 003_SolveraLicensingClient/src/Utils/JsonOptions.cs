/*
 * Supplies the Newtonsoft settings used for persisted activation data, which write enums as
 * camelCase strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Solvera.Licensing.Client.Utils
{
    public static class JsonOptions
    {
        /// <summary>
        /// The getter builds new settings on each access, so a caller that changes them affects no
        /// other caller.
        /// </summary>
        public static JsonSerializerSettings Default => new JsonSerializerSettings
        {
            Converters =
            {
                new StringEnumConverter
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                }
            }
        };
    }
}
