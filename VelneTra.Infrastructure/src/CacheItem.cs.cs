/*
 * Wraps a stored object with the local time it was created and a lifetime, so that a cache can
 * decide whether the entry is still valid. The properties are set only in the constructor, so each
 * instance is fixed after creation. IsExpired compares the current local time with the insertion
 * time plus the lifetime.
 */
namespace VelneTra.Infrastructure.Caching
{
    using System;

    public sealed class CacheItem
    {
        #region private Fields

        private DateTime whenInserted;
        private TimeSpan expiration;
        private object item;

        #endregion

        public DateTime WhenInserted
        {
            get
            {
                return this.whenInserted;
            }
            private set
            {
                this.whenInserted = value;
            }
        }

        public TimeSpan Expiration
        {
            get
            {
                return this.expiration;
            }
            private set
            {
                this.expiration = value;
            }
        }

        public object Item
        {
            get
            {
                return this.item;
            }
            private set
            {
                this.item = value;
            }
        }

        public CacheItem(TimeSpan expiration, object itemToStore)
        {
            this.Expiration = expiration;
            this.WhenInserted = DateTime.Now;
            this.Item = itemToStore;
        }

        /// <summary>
        /// A zero lifetime means the entry never expires. Otherwise the entry expires at the first
        /// moment that is not before insertion plus lifetime: an entry inserted at 10:00 with a 5
        /// minute lifetime is valid at 10:04:59 and expired at exactly 10:05.
        /// </summary>
        public bool IsExpired()
        {
            if (this.Expiration == TimeSpan.Zero)
            {
                return false;
            }

            DateTime expirationMoment = this.WhenInserted.Add(this.Expiration);
            if (DateTime.Now < expirationMoment)
            {
                return false;
            }
            return true;
        }
    }
}
