using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// The "processors" list of the "valueProcessors" section, keyed by processor type.
	/// </summary>
	public class ValueProcessorElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ValueProcessorElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((ValueProcessorElement)element).Type;
		}
	}
}
