using System.Drawing.Design;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

using Daldalio.Adaxes.Adsi;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	/// <summary>
	/// Used by the <see cref="T:ModifyObjectPage">ModifyObjectPage</see> to display properties of
	/// a <see cref="T:DirectoryObjectInfo">DirectoryObjectInfo</see> object more convenient way
	/// than with <see cref="T:DirectoryObjectPropertiesSection">DirectoryObjectPropertiesSection</see>.
	/// </summary>
	public class DirectoryObjectFormViewSection : DirectoryObjectPropertiesSection
	{
		private const string remarkPanelCssClass = "remark";

		private PropertyTableRowCollection<PropertyEditor> editors;
		private Label remarkLabel;

		protected override void PopulateSectionPaneContentPanel()
		{
			base.PopulateSectionPaneContentPanel();
			// The remark label is created hidden and only becomes visible when Remark is given
			// non-empty text.
			remarkLabel = new Label();
			SectionPaneContentPanel.Controls.Add( remarkLabel );
			remarkLabel.Visible = false;
			remarkLabel.CssClass = remarkPanelCssClass;
		}

		/// <summary>
		/// Gets the collection that represents the editors displayed by this
		/// control.
		/// </summary>
		/// <returns>
		/// A <see cref="T:PropertyTableRowCollection{T}"/> that represents the rows
		/// in the properties table. The default is an empty collection.
		/// </returns>
		[PersistenceMode( PersistenceMode.InnerProperty )]
		public PropertyTableRowCollection<PropertyEditor> Editors
		{
			get
			{
				// Child controls are built first because the collection wraps PropertiesTable,
				// which exists only after that.
				EnsureChildControls();
				if( editors == null )
					editors = new PropertyTableRowCollection<PropertyEditor>( PropertiesTable );
				return editors;
			}
		}

		/// <summary>
		/// Gets or sets the remark to display in panel that will be located above the properties table.
		/// </summary>
		public string Remark
		{
			// Reading or setting this before PopulateSectionPaneContentPanel runs throws, because the label is
			// null until then.
			get { return remarkLabel.Text; }
			set
			{
				remarkLabel.Text = value;
				// Null or empty text hides the panel.
				remarkLabel.Visible = !string.IsNullOrEmpty( remarkLabel.Text );
			}
		}
	}
}
