/*
 * Keeps a keyed collection of PropertyNameElement items, looked up by their PropertyName value.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public class PropertyNameElementCollection : ConfigurationElementCollection
    {
        public void Add(PropertyNameElement property)
        {
            this.BaseAdd(property);
        }

        public void Clear()
        {
            BaseClear();
        }

        public void Remove(PropertyNameElement property)
        {
            // Removal first checks that this element is in the collection, so removing an absent
            // item does nothing; it then removes by key.
            if (this.BaseIndexOf(property) >= 0)
            {
                this.BaseRemove(this.GetElementKey(property));
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PropertyNameElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the PropertyName string, so two elements with the same name share one
            // key.
            return ((PropertyNameElement)element).PropertyName;
        }
    }
}
