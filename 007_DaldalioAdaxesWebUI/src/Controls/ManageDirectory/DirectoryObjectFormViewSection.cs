/*
 * Editable properties section: Editors is a collection of PropertyEditor rows built over the
 * inherited properties table, which DirectoryObjectFormView walks to bind data and collect values
 * and masks.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DirectoryObjectFormViewSection : DirectoryObjectPropertiesSection
	{
		#region Fields

		private PropertyTableRowCollection<PropertyEditor> editors;

		#endregion

		#region Public properties

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public PropertyTableRowCollection<PropertyEditor> Editors
		{
			get
			{
				// Forces the section's child controls, and with them the properties table, before
				// the collection is bound to it.
				EnsureChildControls();
				if (editors == null)
				{
					editors = new PropertyTableRowCollection<PropertyEditor>(PropertiesTable);
				}
				return editors;
			}
		}

		#endregion
	}
}
