using System;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Panel = System.Web.UI.WebControls.Panel;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A base control for displaying directory object properties.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class DirectoryObjectPropertiesSection : DirectoryObjectSection
	{
		#region constants and fields

		private const string cssClass = "propertiesSection";
		private const string propertiesTableCssClass = "propertiesSection-propertiesTable";

		private Panel sectionPaneContentPanel;
		private Table propertiesTable;

		#endregion

		#region properties

		/// <summary>
		/// Gets the panel that is used to inline section content into the parent pane.
		/// </summary>
		/// <returns><see cref="Panel"/> object.</returns>
		public Panel SectionPaneContentPanel
		{
			get
			{
				EnsureChildControls();

				return sectionPaneContentPanel;
			}
		}

		/// <summary>
		/// Gets the <see cref="Table"/> control that is used to display properties.
		/// </summary>
		/// <returns><see cref="Table"/> object.</returns>
		protected Table PropertiesTable
		{
			get
			{
				EnsureChildControls();

				return propertiesTable;
			}
		}

		/// <summary>
		/// Gets or sets the CSS class of the properties table.
		/// </summary>
		public string PropertiesTableCssClass
		{
			get
			{
				return PropertiesTable.CssClass;
			}
			set
			{
				PropertiesTable.CssClass = value;
			}
		}

		#endregion

		/// <summary>
		/// Builds the CSS class for this control.
		/// </summary>
		/// <param name="cssClassBuilder">A <see cref="StringBuilder"/> object that is used to build CSS class for this control.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="cssClassBuilder"/> is <see langword="null"/>.</exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		/// <summary>
		/// Populates the <see cref="DirectoryObjectSection.SectionPane"/> with child controls.
		/// </summary>
		protected override void PopulateSectionPane()
		{
			// The base pane is populated first so that the content panel is added after whatever
			// the base puts in SectionPane.
			base.PopulateSectionPane();

			sectionPaneContentPanel = new Panel();
			SectionPane.Controls.Add(sectionPaneContentPanel);
			sectionPaneContentPanel.CssClass = "pane-content";

			// Subclasses can override this to replace the default table. In that case
			// propertiesTable stays null unless they call the base method.
			PopulateSectionPaneContentPanel();
		}

		/// <summary>
		/// When overridden populates the <see cref="SectionPaneContentPanel"/> with child controls.
		/// </summary>
		protected virtual void PopulateSectionPaneContentPanel()
		{
			propertiesTable = new Table();
			// Zero padding and spacing leave cell spacing entirely to the
			// propertiesSection-propertiesTable CSS class.
			propertiesTable.CellPadding = 0;
			propertiesTable.CellSpacing = 0;
			propertiesTable.CssClass = propertiesTableCssClass;
			propertiesTable.HorizontalAlign = HorizontalAlign.Center;

			sectionPaneContentPanel.Controls.Add(propertiesTable);
		}
	}
}
