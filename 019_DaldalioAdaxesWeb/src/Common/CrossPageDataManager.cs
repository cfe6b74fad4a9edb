/*
 * Process-wide cache for passing objects between pages, each stored under a new random GUID.
 * SetData stores an object and returns its id, GetData reads it back, and ProlongDataLifetime
 * resets its idle time. All three hand over to the CacheItemManager base.
 */
#region

using System;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;

#endregion

namespace Daldalio.Adaxes.Web.Common
{
    public class CrossPageDataManager : CacheItemManager<Guid, object>
    {
        #region Singleton Instance

        /// <summary>
        /// The idle lifetime is read from configuration once, when the static instance is created;
        /// later changes to the setting do not reach it.
        /// </summary>
        private static readonly CrossPageDataManager instance = new CrossPageDataManager(IdleItemLifetime);

        internal CrossPageDataManager(TimeSpan idleItemLifetime)
            : base(idleItemLifetime, false, Strings.ErrorDataItemNotFound)
        { }

        public static CrossPageDataManager Instance
        {
            get { return instance; }
        }

        #endregion


        public static TimeSpan IdleItemLifetime
        {
            get { return WebInterfaceSection.ReadOnlyInstance.CrossPageDataIdleItemLifetime; }
        }


        protected override Guid GenerateKey(object item)
        {
            // The key does not depend on the item, so storing the same object twice gives two ids.
            return Guid.NewGuid();
        }


        public Guid SetData(object data)
        {
            return AddItem(data);
        }


        public object GetData(Guid id)
        {
            return GetItem(id);
        }


        public void ProlongDataLifetime(Guid id)
        {
            TouchItem(id);
        }
    }
}
