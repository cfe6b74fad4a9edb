using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DirectoryObjectDetailsViewSection : DirectoryObjectPropertiesSection
	{
		#region Fields

		private PropertyTableRowCollection<PropertyViewer> viewers;

		#endregion

		#region Public properties

		/// <summary>
		/// PropertiesTable itself ensures child controls, so the table exists before the viewer
		/// collection wraps it.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public PropertyTableRowCollection<PropertyViewer> Viewers
		{
			get
			{
				if (viewers == null)
				{
					// Viewers are added as rows of the section's properties table.
					viewers = new PropertyTableRowCollection<PropertyViewer>(PropertiesTable);
				}
				return viewers;
			}
		}

		#endregion
	}
}
