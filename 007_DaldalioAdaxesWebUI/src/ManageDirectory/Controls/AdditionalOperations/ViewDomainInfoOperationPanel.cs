/*
 * Shows a rollup block of domain details. The panel creates its presenter and a private rollup
 * button with a fixed ID, the shared link class and hover behaviour disabled. The button fills its
 * content with a two-column table of forest name, domain functional level, forest functional level
 * and a managed-by link. These value controls are left empty and exposed through
 * IDomainInfoRollupButton, along with the Init, Load and PreRender events, for filling from
 * outside.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// The <see cref="AdditionalOperationPanel"/> implementation responsible for displaying
	/// a block with information about the domain.
	/// </summary>
	public class ViewDomainInfoOperationPanel : AdditionalOperationPanel
	{
		/// <summary>
		/// Creates the presenter implementation specific to this type of <see cref="AdditionalOperationPanel"/>.
		/// </summary>
		/// <returns>The created presenter.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new ViewDomainInfoOperationPanelPresenter(this);
		}

		/// <summary>
		/// Creates the main control of panel using the provided parent control.
		/// </summary>
		/// <param name="parentControl">The panel's parent control.</param>
		/// <returns>The panel's main control.</returns>
		protected override Control CreateMainControl(Control parentControl)
		{
			if (parentControl == null)
			{
				throw new ArgumentNullException("parentControl");
			}

			// The ID is set before the button joins the parent, so it is added to the tree under
			// its final ID.
			DomainInfoRollupButton result = new DomainInfoRollupButton();
			result.ID = "DInfoRBtn";
			parentControl.Controls.Add(result);

			result.CaptionLabelCssClass = AdditionalOperationLinkCssClass;
			result.DisabledHoverBehavior = true;

			return result;
		}

		/// <summary>
		/// Only this panel creates the button, and its values are reached through
		/// IDomainInfoRollupButton.
		/// </summary>
		private class DomainInfoRollupButton : RollupButton, IDomainInfoRollupButton
		{
			private const string defaultCssClass = "domainInfoRBtn";			

			private Label forestLabel;
			private Label domainFunctionalLevelLabel;
			private Label forestFunctionalLevelLabel;
			private HyperLink managedByLink;

			/// <summary>
			/// These are null until PopulateContentPanel has run, because the getters do not build
			/// the child tree.
			/// </summary>
			public ILabel ForestLabel
			{
				get { return forestLabel; }
			}

			public ILabel DomainFunctionalLevelLabel
			{
				get { return domainFunctionalLevelLabel; }
			}

			public ILabel ForestFunctionalLevelLabel
			{
				get { return forestFunctionalLevelLabel; }
			}

			public IHyperLink ManagedByLink
			{
				get { return managedByLink; }
			}

			/// <summary>
			/// The caption comes from the DomainInfo resource string here, which is why the owning
			/// panel sets no Caption, unlike the functional-level panels.
			/// </summary>
			protected override string DefaultCaption
			{
				get { return global::Resources.ManageDirectoryStrings.DomainInfo; }
			}

			/// <summary>
			/// The base classes come first and domainInfoRBtn is appended; a null builder throws
			/// before the base runs.
			/// </summary>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			}

			/// <summary>
			/// Each of the four rows pairs a bold, right-aligned title cell with a value cell whose
			/// control is created empty.
			/// </summary>
			protected override void PopulateContentPanel()
			{
				Panel innerContentPanel = new Panel();
				ContentPanel.Controls.Add(innerContentPanel);

				innerContentPanel.CssClass = ContentPanelContentCssClass;

				Table table = new Table();
				innerContentPanel.Controls.Add(table);

				table.CellSpacing = 1;
				table.CellPadding = 1;

				// Although named domainRow, this row is titled Forest and its value cell holds
				// forestLabel.
				TableRow domainRow = new TableRow();
				table.Rows.Add(domainRow);

				domainRow.Cells.Add(CreateTitleRowCell(global::Resources.ManageDirectoryStrings.Forest));

				TableCell domainNameCell = new TableCell();
				domainRow.Cells.Add(domainNameCell);

				forestLabel = new Label();
				domainNameCell.Controls.Add(forestLabel);

				TableRow domainLevelRow = new TableRow();
				table.Rows.Add(domainLevelRow);

				domainLevelRow.Cells.Add(CreateTitleRowCell(global::Resources.ManageDirectoryStrings.DomainFunctionalLevel));				

				TableCell domainLevelCell = new TableCell();
				domainLevelRow.Cells.Add(domainLevelCell);

				domainFunctionalLevelLabel = new Label();
				domainLevelCell.Controls.Add(domainFunctionalLevelLabel);

				TableRow forestLevelRow = new TableRow();
				table.Rows.Add(forestLevelRow);

				forestLevelRow.Cells.Add(CreateTitleRowCell(global::Resources.ManageDirectoryStrings.ForestFunctionalLevel));

				TableCell forestLevelCell = new TableCell();
				forestLevelRow.Cells.Add(forestLevelCell);

				forestFunctionalLevelLabel = new Label();
				forestLevelCell.Controls.Add(forestFunctionalLevelLabel);

				TableRow managedByRow = new TableRow();
				table.Rows.Add(managedByRow);

				managedByRow.Cells.Add(CreateTitleRowCell(global::Resources.ManageDirectoryStrings.ManagedBy));

				TableCell managedByCell = new TableCell();
				managedByRow.Cells.Add(managedByCell);

				managedByLink = new HyperLink();
				managedByCell.Controls.Add(managedByLink);

				// Only the class is set; the link's text and target are left to whoever uses
				// ManagedByLink.
				managedByLink.CssClass = "link";
			}

			/// <summary>
			/// All four rows use this cell, and the title is set as the cell's Text rather than as
			/// a child control.
			/// </summary>
			private static TableCell CreateTitleRowCell(string title)
			{
				TableCell result = new TableCell();				
				
				result.CssClass = "bold align-right";
				result.Text = title;

				return result;
			}

			/// <summary>
			/// These forward the interface events to the control's own lifecycle events, as in the
			/// functional-level button.
			/// </summary>
			event EventHandler IControl.Init
			{
				add { Init += value; }
				remove { Init -= value; }
			}

			event EventHandler IControl.Load
			{
				add { Load += value; }
				remove { Load -= value; }
			}

			event EventHandler IControl.PreRender
			{
				add { PreRender += value; }
				remove { PreRender -= value; }
			}
		}
	}
}
