/*
 * Keeps ReportElement items keyed by their Key string. It adds Add, Clear, Get and Remove methods
 * that wrap the base-class storage.
 */
using System;
using System.Configuration;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public class ReportElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ReportElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Key lookup needs a concrete element; null fails here before the cast.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return ((ReportElement)element).Key;
        }

        public void Add(ReportElement item)
        {
            this.BaseAdd(item);
        }

        public void Clear()
        {
            BaseClear();
        }

        public ReportElement Get(string key)
        {
            // The key goes through ExceptionHelper.ThrowIfNullOrEmpty before the lookup; BaseGet
            // returns null when no element has this key.
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

            return (ReportElement)this.BaseGet(key);
        }

        public void Remove(ReportElement item)
        {
            // Removing an item that is not in the collection does nothing.
            if (this.BaseIndexOf(item) >= 0)
            {
                this.BaseRemove(this.GetElementKey(item));
            }
        }
    }
}
