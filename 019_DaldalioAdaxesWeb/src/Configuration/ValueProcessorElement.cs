using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// One value processor of the "valueProcessors" section: the processor's type name.
	/// </summary>
	public class ValueProcessorElement : ConfigurationElement
	{
		[ConfigurationProperty("type", IsRequired = true, IsKey = true)]
		public string Type
		{
			get { return (string)this["type"]; }
			set { this["type"] = value; }
		}
	}
}
