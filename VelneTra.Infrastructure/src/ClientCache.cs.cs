/*
 * Keeps one in-memory map for the whole process, from non-empty string keys to CacheItem wrappers,
 * each with an optional lifetime. All reads and writes of the dictionary and its counter happen
 * under one shared lock. itemCount is kept equal to the number of entries by adjusting it at every
 * add and removal. Expired entries are not swept; Contains and Get drop them when they find them.
 * When caching is switched off, each method returns early with a neutral result and stores
 * nothing.
 */
namespace VelneTra.Infrastructure.Caching
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// An old school client cache that can hold obnjects temporarily on Memory as well as
    /// hold expirable object for a period of time
    /// </summary>
    public static class ClientCache
    {
        private const string NULL_KEY_ERROR_MESSAGE = "Key cannot be null or empty string";
        /// <summary>
        /// Upper bound on stored entries. Once it is reached, AddItem ignores further calls until
        /// entries are removed, including calls that would replace an existing key.
        /// </summary>
        private const uint MAX_ITEM_COUNT = 100000;

        #region

        private static bool clientCacheEnabled = true;
        private static object lockObject = new Object();
        private static Dictionary<string, object> cache = new Dictionary<string, object>(0);
        /// <summary>
        /// Mirrors cache.Count, so every path that adds or removes an entry must adjust it inside
        /// the same locked block.
        /// </summary>
        private static uint itemCount = 0;

        #endregion

        #region Cache Control

        public static bool ClientCacheEnabled
        {
            // Clear runs before the flag is stored because Clear returns early once the cache is
            // disabled. Reversing the order would leave old entries in place, and they would
            // reappear when caching is enabled again.
            set
            {
                if (!value)
                {
                    Clear();
                }
                clientCacheEnabled = value;
            }
        }

        public static void AddItem<T>(string key, T item)
        {
            // A zero lifetime marks the entry as never expiring.
            AddItem<T>(key, item, TimeSpan.Zero);
        }

        public static void AddItem<T>(string key, T item, TimeSpan expiration)
        {
            if (!clientCacheEnabled)
            {
                return;
            }

            Debug.WriteLine("CACHE_ADD:" + key);

            lock (lockObject)
            {
                if (String.IsNullOrEmpty(key))
                {
                    throw new Exception(NULL_KEY_ERROR_MESSAGE);
                }

                if (itemCount >= MAX_ITEM_COUNT)
                {
                    return;
                }

                CacheItem val = new CacheItem(expiration, item);
                // Replacing a key removes the old entry first so that Add does not throw on a
                // duplicate key. The counter drops and then rises again, so it ends unchanged.
                if (cache.ContainsKey(key))
                {
                    cache.Remove(key);
                    itemCount--;
                }

                cache.Add(key, val);
                itemCount++;
            }
        }

        public static bool Contains(string key)
        {
            if (!clientCacheEnabled)
            {
                return false;
            }

            bool toReturn;

            lock (lockObject)
            {
                if (String.IsNullOrEmpty(key))
                {
                    throw new Exception(NULL_KEY_ERROR_MESSAGE);
                }

                object cachedObj;
                if (cache.TryGetValue(key, out cachedObj))
                {
                    var val = cachedObj as CacheItem;
                    // An expired entry is deleted here and reported as absent, so Contains can
                    // change the cache as a side effect.
                    if (IsExpired(val))
                    {
                        cache.Remove(key);
                        itemCount--;
                        return false;
                    }
                    toReturn = true;
                }
                else
                {
                    toReturn = false;
                }
            }

            return toReturn;
        }

        public static T Get<T>(string key) where T : class
        {
            if (!clientCacheEnabled)
            {
                return default(T);
            }

            T toReturn;

            lock (lockObject)
            {
                if (String.IsNullOrEmpty(key))
                {
                    throw new Exception(NULL_KEY_ERROR_MESSAGE);
                }

                object cachedObj;
                if (cache.TryGetValue(key, out cachedObj))
                {
                    var val = cachedObj as CacheItem;
                    if (IsExpired(val))
                    {
                        cache.Remove(key);
                        itemCount--;
                        return default(T);
                    }
                    // The as cast yields null when the stored object is not a T, so a type
                    // mismatch looks the same as a miss to the caller.
                    toReturn = val.Item as T;
                    Debug.WriteLine("CACHE_GET:" + key);
                }
                else
                {
                    Debug.WriteLine("CACHE_GET_NOT_FOUND:" + key);
                    toReturn = default(T);
                }
            }

            return toReturn;
        }

        public static bool RemoveItem(string key)
        {
            // With caching disabled, removal reports success without touching the dictionary.
            if (!clientCacheEnabled)
            {
                return true;
            }

            lock (lockObject)
            {
                if (String.IsNullOrEmpty(key))
                {
                    throw new Exception(NULL_KEY_ERROR_MESSAGE);
                }

                if (!cache.ContainsKey(key))
                {
                    return false;
                }

                cache.Remove(key);
                itemCount--;
            }

            return true;
        }

        public static void Clear()
        {
            if (!clientCacheEnabled)
            {
                return;
            }

            lock (lockObject)
            {
                cache.Clear();
                itemCount = 0;
            }
        }

        /// <summary>
        /// Applies the same rule as CacheItem.IsExpired: a zero lifetime never expires, and
        /// otherwise expiry starts at exactly insertion plus lifetime.
        /// </summary>
        private static bool IsExpired(CacheItem item)
        {
            if (item.Expiration == TimeSpan.Zero)
            {
                return false;
            }

            DateTime expirationMoment = item.WhenInserted.Add(item.Expiration);
            if (DateTime.Now < expirationMoment)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
