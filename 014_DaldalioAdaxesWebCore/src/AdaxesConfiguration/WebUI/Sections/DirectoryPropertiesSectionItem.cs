using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents an item of WebUI "Common Properties" section. A combination
	/// of an LDAP property and its displaying parameters.
	/// </summary>
	public class DirectoryPropertiesSectionItem
	{
		private readonly string name;
		/// <summary>
		/// Not readonly, because Parameters has a public setter. It may be null, since nothing
		/// checks it.
		/// </summary>
		private DirectoryPropertiesSectionItemParams parameters;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItem"/>
		/// </summary>
		/// <param name="name">A display name for LDAP property.</param>
		/// <param name="parameters">Parameters for LDAP property displaying.</param>
		public DirectoryPropertiesSectionItem(string name, DirectoryPropertiesSectionItemParams parameters)
		{
			this.name = name;
			this.parameters = parameters;
		}

		/// <summary>
		/// Gets a display name of LDAP property.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets and sets item parameters.
		/// </summary>
		public DirectoryPropertiesSectionItemParams Parameters
		{
			get { return parameters; }
			// This setter does no read-only check, so it can change an item even after its section
			// has been made read-only.
			set { parameters = value; }
		}

	}
}
