using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
	/// <summary>
	/// Operation settings that replace the general ones in one list.
	/// </summary>
	public class DirectoryGridViewOperationOverrideElement : DirectoryGridViewOperationBaseElement
	{
		[ConfigurationProperty("gridViewUsage", IsRequired = true, IsKey = true)]
		public DirectoryGridViewUsage GridViewUsage
		{
			get { return (DirectoryGridViewUsage)this["gridViewUsage"]; }
			set { this["gridViewUsage"] = value; }
		}
	}
}
