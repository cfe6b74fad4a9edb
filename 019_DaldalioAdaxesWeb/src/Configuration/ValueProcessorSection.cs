/*
 * Maps the "daldalio.adaxes/valueProcessors" configuration section. It holds a required processors
 * collection and a required defaultProcessor element, which can also be set.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class ValueProcessorSection : ConfigurationSection
	{
		internal const string SectionName = "daldalio.adaxes/valueProcessors";

		[ConfigurationProperty("processors", IsRequired = true)]
		[ConfigurationCollection(typeof(ValueProcessorElementCollection))]
		public ValueProcessorElementCollection Processors
		{
			get { return (ValueProcessorElementCollection)base["processors"]; }
		}

		[ConfigurationProperty("defaultProcessor", IsRequired = true)]
		public ValueProcessorElement DefaultProcessor
		{
			get { return (ValueProcessorElement)base["defaultProcessor"]; }
			// Writes through the section indexer under the same key the getter reads.
			set { base["defaultProcessor"] = value; }
		}
	}
}
