using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
	/// <summary>
	/// Settings that an operation on selected list rows and its per-list override share.
	/// </summary>
	public abstract class DirectoryGridViewOperationBaseElement : ConfigurationElement
	{
		[ConfigurationProperty("visible", DefaultValue = true)]
		public bool Visible
		{
			get { return (bool)this["visible"]; }
			set { this["visible"] = value; }
		}

		[ConfigurationProperty("displayedInMoreActions", DefaultValue = false)]
		public bool DisplayedInMoreActions
		{
			get { return (bool)this["displayedInMoreActions"]; }
			set { this["displayedInMoreActions"] = value; }
		}
	}
}
