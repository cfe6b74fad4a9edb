/*
 * Collection of service pack elements keyed by name, with add, clear and remove.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class ServicePackElementCollection : ConfigurationElementCollection
    {
        public void Add(ServicePackElement servicePack)
        {
            this.BaseAdd(servicePack);
        }

        public void Clear()
        {
            BaseClear();
        }

        public void Remove(ServicePackElement servicePack)
        {
            // Membership is checked first, so removing an element that is not present does
            // nothing.
            if (this.BaseIndexOf(servicePack) >= 0)
            {
                this.BaseRemove(this.GetElementKey(servicePack));
            }
        }

        protected override ConfigurationElement CreateNewElement()
            => new ServicePackElement();

        protected override object GetElementKey(ConfigurationElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // The name is the key; an argument of any other element type throws
            // InvalidCastException, and a null argument throws ArgumentNullException above.
            return ((ServicePackElement)element).Name;
        }
    }
}
