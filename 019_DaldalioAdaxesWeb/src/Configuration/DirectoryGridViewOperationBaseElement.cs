using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Display settings of an operation of the object lists, shared by the operation element and its
	/// per-list overrides: whether the operation is shown, whether it goes under "More actions",
	/// and the resource key of its custom display name.
	/// </summary>
	public class DirectoryGridViewOperationBaseElement : ConfigurationElement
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

		[ConfigurationProperty("customDisplayName")]
		public ResourceStringElement CustomDisplayName
		{
			get { return (ResourceStringElement)this["customDisplayName"]; }
			set { this["customDisplayName"] = value; }
		}
	}
}
