using System.Configuration;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Defines the configuration schema for <see cref="DirectoryObjectDetailsView"/> control.
	/// </summary>
	public class DirectoryObjectDetailsViewElement : ConfigurationElement
	{
		/// <summary>
		/// Indicates whether the control should display sections links.
		/// </summary>
		[ConfigurationProperty("displaySectionNavigationLinks", DefaultValue = false)]
		public bool DisplaySectionNavigationLinks
		{
			// Reads as false when the attribute is absent.
			get { return (bool)this["displaySectionNavigationLinks"]; }
			set { this["displaySectionNavigationLinks"] = value; }
		}

		/// <summary>
		/// Gets the collection of <see cref="DirectoryObjectSectionElement"/>.
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		[ConfigurationCollection(typeof(DirectoryObjectSectionElementCollection))]
		public DirectoryObjectSectionElementCollection Sections
		{
			// Section elements are written directly inside this element with no wrapper tag,
			// because the collection uses the empty key.
			get { return (DirectoryObjectSectionElementCollection)this[""]; }
		}
	}
}
