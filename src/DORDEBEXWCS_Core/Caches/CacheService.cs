/*
 * Wraps IMemoryCache behind a string-keyed, string-valued interface.
 */
using Microsoft.Extensions.Caching.Memory;

namespace DORDEBEXWCS_Core.Caches
{
    public interface ICacheService
    {
        string Get(string key);
        bool Add(string key, string value);
        bool Exists(string key);
    }

    public class MemoryCacheService : ICacheService
    {
        private readonly IMemoryCache _cache;
        public MemoryCacheService(IMemoryCache cache)
        {
            _cache = cache;
        }

        public string Get(string key) => _cache.Get<string>(key);

        public bool Add(string key, string value)
        {
            // Entries are stored with no expiry and overwrite any existing value for the key; the
            // method returns true every time.
            _cache.Set(key, value);
            return true;
        }

        /// <summary>
        /// True for any entry stored under the key, even one whose value is not a string.
        /// </summary>
        public bool Exists(string key) => _cache.TryGetValue(key, out _);
    }
}
