/*
 * Keeps property name entries keyed by PropertyName, supplying new PropertyNameElement instances
 * for the configuration system to fill and exposing add, clear and remove.
 */
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class PropertyNameElementCollection : ConfigurationElementCollection
	{
		public void Add(PropertyNameElement property)
		{
			BaseAdd(property);
		}

		public void Clear()
		{
			BaseClear();
		}

		public void Remove(PropertyNameElement property)
		{
			// Remove only if the element is found in the collection
			if (BaseIndexOf(property) >= 0)
			{
				// The key is taken from the element itself through GetElementKey.
				BaseRemove(GetElementKey(property));
			}
		}
		

		protected override ConfigurationElement CreateNewElement()
		{
			return new PropertyNameElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((PropertyNameElement)element).PropertyName;
		}
	}
}
