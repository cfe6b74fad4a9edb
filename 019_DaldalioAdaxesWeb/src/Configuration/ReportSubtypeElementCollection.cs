/*
 * Collection of report subtype elements keyed by id, with add, clear, lookup by id and remove.
 */
using System.Configuration;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class ReportSubtypeElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ReportSubtypeElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Id is the key, so Get and Remove match subtypes by their id value.
            return ((ReportSubtypeElement)element).Id;
        }

        public void Add(ReportSubtypeElement item)
        {
            this.BaseAdd(item);
        }

        public void Clear()
        {
            BaseClear();
        }

        public ReportSubtypeElement Get(string key)
        {
            // A null or empty key is rejected before the lookup runs.
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

            return (ReportSubtypeElement)this.BaseGet(key);
        }

        public void Remove(ReportSubtypeElement item)
        {
            // Removal happens only when the item is found; an item that is absent is ignored and
            // raises no error.
            if (this.BaseIndexOf(item) >= 0)
            {
                this.BaseRemove(this.GetElementKey(item));
            }
        }
    }
}
