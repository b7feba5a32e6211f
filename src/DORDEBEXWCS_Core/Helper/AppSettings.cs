/*
 * Static configuration lookup and a JSON serialization helper.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace DORDEBEXWCS_Core.Helper
{
    public class AppSettings
    {
        public static IConfiguration Configuration { get; private set; }

        /// <summary>
        /// Constructing an instance sets the static Configuration for all callers, and Get throws
        /// until that has happened.
        /// </summary>
        public AppSettings(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Joins sections with ':', so Get("Jwt", "Issuer") reads Jwt:Issuer; a missing key yields
        /// null.
        /// </summary>
        public static string Get(params string[] sections) => Configuration[string.Join(":", sections)];
    }

    public static class UtilConvert
    {
        public static string Serialize(object obj) => JsonConvert.SerializeObject(obj);
    }
}
