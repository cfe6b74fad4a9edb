using System.Configuration;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Keeps ReportTypeElement items keyed by Id and gives typed Add, Clear, Get and Remove.
    /// </summary>
    public class ReportTypeElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ReportTypeElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Keys are the Id strings of the report types.
            return ((ReportTypeElement)element).Id;
        }

        public void Add(ReportTypeElement item)
        {
            this.BaseAdd(item);
        }

        public void Clear()
        {
            BaseClear();
        }

        public ReportTypeElement Get(string key)
        {
            // The key is checked through ExceptionHelper before lookup; an unknown Id gives null.
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

            return (ReportTypeElement)this.BaseGet(key);
        }

        public void Remove(ReportTypeElement item)
        {
            // Removing an absent item does nothing.
            if (this.BaseIndexOf(item) >= 0)
            {
                this.BaseRemove(this.GetElementKey(item));
            }
        }
    }
}
