/*
 * Renders a read-only property table for Microsoft 365 data plus an Edit button, and hands its
 * value elements to a client script component. The server creates four rows with empty value
 * controls. BuildScriptDescriptor passes the client IDs of the location label, licenses panel and
 * sign-in status label, along with the license filter, so the client can fill them. Row and button
 * visibility go through properties that create the children first; the license filter is kept in
 * view state, and ClientVisible is kept in the inline style.
 */
using System;
using System.Text;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.O365;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.O365
{
	/// <summary>
	/// Shows a user's Microsoft 365 properties (tenant, location, licenses, sign-in status) in the
	/// rows of <see cref="O365PropertiesEditor"/>, read-only, with an Edit button. The client
	/// component fills the values that O365PropertiesControl loads; the server sets which rows
	/// and licenses show.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.O365PropertiesViewer")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/O365PropertiesViewer.js")]
	public class O365PropertiesViewer : ScriptControlBase, IO365PropertiesViewer, INamingContainer
	{
		/// <summary>
		/// Unlike the editors, BuildCssClass adds this class before calling the base class.
		/// </summary>
		private const string DefaultCssClass = "o365PropViewer";
		private const string PropertyViewerTableCssClass = "o365PropViewer-tbl";
		private const string PropertyViewerRowCssClass = "o365PropViewer-propRow";
		private const string TenantIconLabelCssClass = "o365PropViewer-tenantIconLbl";
		private const string ButtonPanelCssClass = "o365PropViewer-btnPnl";
		private const string EditButtonCssClass = "o365PropViewer-editBtn";

		/// <summary>
		/// Each row's Visible property backs one of the *Visible properties below.
		/// </summary>
		private CustomPropertyViewTableRow tenantViewRow;
		private CustomPropertyViewTableRow locationViewRow;
		private CustomPropertyViewTableRow licensesViewRow;
		private CustomPropertyViewTableRow signInStatusViewRow;

		/// <summary>
		/// The tenant name is set on the server through TenantDisplayName and is not passed to the
		/// client component.
		/// </summary>
		private IconLink tenantIconLabel;
		private Label locationLabel;
		private Panel licensesPanel;
		private Label signInStatusLabel;
		private Panel buttonPanel;

		/// <summary>
		/// Hides or shows the whole button panel, not only the button.
		/// </summary>
		public bool ShowEditButton
		{
			get { EnsureChildControls(); return buttonPanel.Visible; }
			set { EnsureChildControls(); buttonPanel.Visible = value; }
		}

		public string TenantDisplayName
		{
			get { EnsureChildControls(); return tenantIconLabel.Text; }
			set { EnsureChildControls(); tenantIconLabel.Text = value; }
		}

		public bool TenantVisible
		{
			get { EnsureChildControls(); return tenantViewRow.Visible; }
			set { EnsureChildControls(); tenantViewRow.Visible = value; }
		}

		public bool LocationVisible
		{
			get { EnsureChildControls(); return locationViewRow.Visible; }
			set { EnsureChildControls(); locationViewRow.Visible = value; }
		}

		public bool LicensesVisible
		{
			get { EnsureChildControls(); return licensesViewRow.Visible; }
			set { EnsureChildControls(); licensesViewRow.Visible = value; }
		}

		public bool SignInStatusVisible
		{
			get { EnsureChildControls(); return signInStatusViewRow.Visible; }
			set { EnsureChildControls(); signInStatusViewRow.Visible = value; }
		}

		/// <summary>
		/// Gets or sets whether only the licenses in <see cref="VisibleLicenses"/> are listed.
		/// </summary>
		public bool DisplayOnlySpecificLicenses
		{
			// Kept in view state, so it survives postbacks; it is false when never set.
			get { return ViewStateAccessor.GetValue("DisplayOnlySpecificLicenses", false); }
			set { ViewStateAccessor.SetValue("DisplayOnlySpecificLicenses", value); }
		}

		public string[] VisibleLicenses
		{
			// An empty array is returned when nothing is set, and the value goes to the client
			// unchanged.
			get { return ViewStateAccessor.GetValue<string[]>("VisibleLicenses", new string[0]); }
			set { ViewStateAccessor.SetValue("VisibleLicenses", value); }
		}

		/// <summary>
		/// Gets or sets whether the viewer is shown; a hidden viewer is still rendered, with
		/// display:none, so the client can show it.
		/// </summary>
		public bool ClientVisible
		{
			// Any display value other than exactly "none" counts as visible; for example, "block"
			// reads true.
			get { return Style[HtmlTextWriterStyle.Display] != "none"; }
			set
			{
				if (value)
				{
					// The display entry is removed rather than set, so the stylesheet's display
					// rule applies again.
					Style.Remove(HtmlTextWriterStyle.Display);
				}
				else
				{
					Style[HtmlTextWriterStyle.Display] = "none";
				}
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void CreateChildControls()
		{
			var propertyViewerTable = new Table();
			this.Controls.Add(propertyViewerTable);
			propertyViewerTable.CssClass = PropertyViewerTableCssClass;

			tenantViewRow = AddRow(propertyViewerTable, ManageDirectoryStrings.Tenant);
			tenantIconLabel = new IconLink();
			tenantViewRow.PropertyValueCell.Controls.Add(tenantIconLabel);
			tenantIconLabel.CssClass = TenantIconLabelCssClass;
			// The icon URL is built from the shared image path for "o365tenant.png".
			tenantIconLabel.IconUrl = CommonImages.BuildImageUrl("o365tenant.png");

			locationViewRow = AddRow(propertyViewerTable, ManageDirectoryStrings.Location);
			locationLabel = new Label();
			locationViewRow.PropertyValueCell.Controls.Add(locationLabel);

			licensesViewRow = AddRow(propertyViewerTable, ManageDirectoryStrings.Licenses);
			licensesPanel = new Panel();
			licensesViewRow.PropertyValueCell.Controls.Add(licensesPanel);

			signInStatusViewRow = AddRow(propertyViewerTable, ManageDirectoryStrings.SignInStatus);
			signInStatusLabel = new Label();
			signInStatusViewRow.PropertyValueCell.Controls.Add(signInStatusLabel);

			buttonPanel = new Panel();
			this.Controls.Add(buttonPanel);
			buttonPanel.CssClass = ButtonPanelCssClass;

			var editButton = new ClientButton();
			buttonPanel.Controls.Add(editButton);
			editButton.Text = Strings.Edit;
			// Gets both the generic "button" class and its own class; no server click handler is
			// wired here.
			editButton.CssClass = "button " + EditButtonCssClass;

			// The base class runs after this viewer's children are in place.
			base.CreateChildControls();
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			// Children must exist before their ClientID values are read below.
			EnsureChildControls();
			base.BuildScriptDescriptor(descriptor);

			// The client component receives these elements by ClientID and writes their values
			// itself.
			descriptor.AddElementProperty("locationLabel", locationLabel.ClientID);
			descriptor.AddElementProperty("licensesPanel", licensesPanel.ClientID);
			descriptor.AddElementProperty("signInStatusLabel", signInStatusLabel.ClientID);
			// The license filter is copied into the descriptor as it stands at render time.
			descriptor.AddProperty("displayOnlySpecificLicenses", DisplayOnlySpecificLicenses);
			descriptor.AddProperty("visibleLicenses", VisibleLicenses);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null) { throw new ArgumentNullException("cssClassBuilder"); }
			// The own class is added first, then the base classes.
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			base.BuildCssClass(cssClassBuilder);
		}

		private static CustomPropertyViewTableRow AddRow(Table table, string title)
		{
			// Every row gets the same row CSS class and is added to the table in call order.
			var row = new CustomPropertyViewTableRow(title);
			table.Rows.Add(row);
			row.CssClass = PropertyViewerRowCssClass;
			return row;
		}
	}
}
