/*
 * Wraps the ASP.NET cache of the current request's HttpContext with add-if-absent, get-or-add and
 * remove helpers keyed by string. Every method reads HttpContext.Current, so calls must run where
 * a request context exists. Items get an absolute expiry and no sliding expiry. An existing key is
 * never replaced: when the key is already cached, the value passed in is simply dropped. All
 * removal goes through RemoveSingleCache, whether by exact key, by substring match or for every
 * key.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace WebUti 
{
    public class CacheUtil
    {
        /// <summary>缓存名称</summary>
        public const String BASIC_INFO_CACHE_NAME = "BasicInfo";
        public const String MAIN_DATAS_CACHE_NAME = "MainCache";

        /// <summary>缓存过期时间(30分钟)</summary>
        public static readonly int BasicInfoExpires = 1800 * 1000;
        /// <summary>
        /// Both values are in milliseconds: 1800 * 1000 = 1,800,000 ms, which is 30 minutes. The
        /// Add and Get methods below compute their own expiry rather than reading these.
        /// </summary>
        public static readonly int MainCacheExpires = 1800 * 1000;

        /// <summary>添加缓存项</summary>
        /// <param name="CacheKeyName">缓存项的名称</param>
        /// <param name="Value">缓存数据</param>
        public static void AddNewCache(String CacheKeyName, Object Value)
        {
            // The null check keeps any existing entry. A new item lives one hour from now, and
            // TimeSpan.Zero means access never extends that time.
            if (null == HttpContext.Current.Cache[CacheKeyName])
                HttpContext.Current.Cache.Add(CacheKeyName, Value, null, DateTime.Now.AddHours(1), TimeSpan.Zero, CacheItemPriority.Normal, null);
        }

        /// <summary>添加缓存项</summary>
        /// <param name="CacheKeyName">缓存项的名称</param>
        /// <param name="Value">缓存数据</param>
        /// <param name="absoluteExpirationSeconds">绝对失效时间</param>
        public static void AddNewCache(String CacheKeyName, Object Value, int absoluteExpirationSeconds)
        {
            if (null == HttpContext.Current.Cache[CacheKeyName])
                HttpContext.Current.Cache.Add(CacheKeyName, Value, null, DateTime.Now.AddSeconds(absoluteExpirationSeconds), TimeSpan.Zero, CacheItemPriority.Normal, null);
        }

        /// <summary>获取缓存数据,如果不存在则根据构建添加一个新的缓存项</summary>
        /// <param name="CacheKeyName">缓存项的名称</param>
        /// <param name="Value">缓存数据</param>
        public static Object GetNewCache(String CacheKeyName, Object Value)
        {
            if (null == HttpContext.Current.Cache[CacheKeyName]) {
                // Same rule as AddNewCache: the item is added only when the key is absent, with a
                // one-hour absolute expiry.
                HttpContext.Current.Cache.Add(CacheKeyName, Value, null, DateTime.Now.AddHours(1), TimeSpan.Zero, CacheItemPriority.Normal, null);
            }
            // Returns what the cache holds, which is the earlier value, not Value, when the key
            // already existed.
            return HttpContext.Current.Cache[CacheKeyName];
        }

        /// <summary>添加缓存项</summary>
        /// <param name="CacheKeyName">缓存项的名称</param>
        /// <param name="Value">缓存数据</param>
        /// <param name="absoluteExpirationSeconds">绝对失效时间</param>
        public static Object GetNewCache(String CacheKeyName, Object Value, int absoluteExpirationSeconds)
        {
            // Expiry is absoluteExpirationSeconds from now; for example, 90 keeps the item for a
            // minute and a half.
            if (null == HttpContext.Current.Cache[CacheKeyName])
                HttpContext.Current.Cache.Add(CacheKeyName, Value, null, DateTime.Now.AddSeconds(absoluteExpirationSeconds), TimeSpan.Zero, CacheItemPriority.Normal, null);
            return HttpContext.Current.Cache[CacheKeyName];
        }

        /// <summary>移除当前指定的缓存项</summary>
        public static void RemoveSingleCache(String cacheKeyName)
        {
            if (null != HttpContext.Current.Cache[cacheKeyName])
            {
                HttpContext.Current.Cache.Remove(cacheKeyName);
            }
        }

        /// <summary>搜索符合条件的缓存项，并移除</summary>
        public static void RemoveCacheBySelect(String cacheKeyName)
        {
            String idx;
            foreach (System.Collections.DictionaryEntry de in HttpContext.Current.Cache)
            {
                idx = de.Key.ToString().ToLower();
                // Matches a lowered substring of the lowered key, so "main" removes both
                // "MainCache" and "UserMainList". An empty cacheKeyName matches every key, and the
                // equality test is already covered by IndexOf.
                if (idx == cacheKeyName.ToLower() || idx.IndexOf(cacheKeyName.ToLower()) > -1)
                {
                    RemoveSingleCache(de.Key.ToString());
                }
            }
        }

        /// <summary>移除所有的缓存项</summary>
        public static void RemoveAllCache()
        {
            foreach (System.Collections.DictionaryEntry de in HttpContext.Current.Cache)
            {
                // Each key is removed through RemoveSingleCache, which first checks that the key
                // still holds a value.
                RemoveSingleCache(de.Key.ToString());
            }
        }
    }
}
