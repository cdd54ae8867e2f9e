/*
 * Static helpers over MemoryCache.Default: typed read, add-if-absent with an expiry, and remove.
 * Each helper rejects a null, empty or whitespace key with ArgumentException before touching the
 * cache.
 */
using System;
using System.Runtime.Caching;

namespace LanriZo.Live.Common
{
    public class MemoryCacheHelper
    {
        private static readonly object _locker = new object();

        /// <summary>
        /// 获取指定缓存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetCacheItem<T>(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("无效Key");
            }
            // A missing key gives null: for a reference type T that returns null, and for a value
            // type the unboxing throws. A stored value of another type throws
            // InvalidCastException.
            return (T)MemoryCache.Default[key];
        }

        /// <summary>
        /// 缓存数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="slidingExpiration"></param>
        /// <param name="absoluteExpiration"></param>
        /// <returns></returns>
        public static bool CreatePolicy(string key, string data, TimeSpan? slidingExpiration, DateTime? absoluteExpiration)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("无效Key");
            }

            if (string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentNullException("无效缓存");
            }

            // At least one of the two expirations must be given.
            if (!slidingExpiration.HasValue && !absoluteExpiration.HasValue)
            {
                throw new ArgumentException("未设置过期时间");
            }

            bool result = false;
            // The first check skips the lock when the key already exists. The second check inside
            // the lock handles two threads that both passed the first check.
            if (MemoryCache.Default[key] == null)
            {
                lock (_locker)
                {
                    //确保线程安全
                    if (MemoryCache.Default[key] == null)
                    {
                        var cacheItem = new CacheItem(key, data);
                        var policy = new CacheItemPolicy();

                        // Only one expiration goes on the policy, and absolute takes precedence
                        // over sliding when both are given.
                        if (absoluteExpiration.HasValue)
                        {
                            policy.AbsoluteExpiration = absoluteExpiration.Value;
                        }
                        else if (slidingExpiration.HasValue)
                        {
                            policy.SlidingExpiration = slidingExpiration.Value;
                        }

                        policy.Priority = CacheItemPriority.Default;
                        // Add returns false if the key was added in the meantime.
                        result = MemoryCache.Default.Add(cacheItem, policy);
                    }
                }
                return result;
            }

            // An existing key returns false and its value is left unchanged.
            return false;
        }

        public static object DelCacheItem(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("无效Key");
            }

            // Returns the removed value, or null if the key was absent.
            return MemoryCache.Default.Remove(key);
        }
    }
}
