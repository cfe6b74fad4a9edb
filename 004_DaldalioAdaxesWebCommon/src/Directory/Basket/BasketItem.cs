/*
 * Keeps a set of directory object GUIDs plus a flag for whether they should be persisted; changes
 * and reads lock the instance, so one basket can be shared by concurrent requests.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Basket
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class BasketItem
    {
        private bool persistItems;
        private HashSet<Guid> items;

        public BasketItem(bool persistItems = false)
        {
            this.persistItems = persistItems;
            this.items = new HashSet<Guid>();
        }

        public bool PersistItems
        {
            get
            {
                return this.persistItems;
            }

            set
            {
                lock (this)
                {
                    this.persistItems = value;
                }
            }
        }

        /// <summary>
        /// Adding a GUID that is already present leaves the set unchanged.
        /// </summary>
        public void Add(Guid item)
        {
            lock (this)
            {
                this.items.Add(item);
            }
        }

        public void Remove(Guid item)
        {
            lock (this)
            {
                this.items.Remove(item);
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while others keep
        /// changing the basket.
        /// </summary>
        public Guid[] Get()
        {
            lock (this)
            {
                return this.items.ToArray();
            }
        }
    }
}
