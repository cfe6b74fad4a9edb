using System.Drawing.Design;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[ParseChildren( true )]
	[PersistChildren( false )]
	/// <summary>
	/// Used with <see cref="T:DirectoryObjectDetailsView">DirectoryObjectDetailsView</see>
	/// to customize the body area of the <see cref="T:DirectoryObjectSection">DirectoryObjectSection</see>.
	/// </summary>
	public class DirectoryObjectTemplateSection : DirectoryObjectSection
	{
		private ITemplate bodyTemplate;

		/// <summary>
		/// Gets or sets the contents of a template that are used to customize the body area of the <see cref="T:DirectoryObjectSection">DirectoryObjectSection</see>.
		/// </summary>
		[PersistenceMode( PersistenceMode.InnerProperty )]
		public ITemplate BodyTemplate
		{
			// Setting a template rebuilds the body right away: the panel is cleared and the
			// template is instantiated into it. Setting null leaves the current body in place.
			get { return bodyTemplate; }
			set
			{
				bodyTemplate = value;
				if( bodyTemplate != null )
				{
					EnsureChildControls();
					BodyPanel.Controls.Clear();
					bodyTemplate.InstantiateIn( BodyPanel );
				}
			}
		}

		/// <summary>
		/// Left empty so the base class adds no default content; the body comes only from
		/// BodyTemplate.
		/// </summary>
		protected override void PopulateBodyPanel()
		{ }
	}
}
