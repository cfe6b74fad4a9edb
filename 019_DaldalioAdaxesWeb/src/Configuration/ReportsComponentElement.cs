using System.Configuration;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Represents a section of the reports component settings.
	/// </summary>
	public class ReportsComponentElement : ComponentElement
	{
		/// <summary>
		/// Gets the collection of the report types.
		/// </summary>
		[ConfigurationProperty("reports", IsRequired = true, IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(ReportTypeElementCollection))]
		public ReportTypeElementCollection Reports
		{
			// Required: loading fails if the reports element is missing.
			get
			{
				return (ReportTypeElementCollection)this["reports"];
			}
		}

		/// <summary>
		/// Gets the operating systems supported to display overview.
		/// </summary>
		[ConfigurationProperty("operatingSystems", IsRequired = true, IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(OperatingSystemElementCollection))]
		public OperatingSystemElementCollection OperatingSystems
		{
			get
			{
				// Also required, so the operatingSystems element must be present for the section
				// to load.
				return (OperatingSystemElementCollection)this["operatingSystems"];
			}
		}
	}
}
