using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Label = System.Web.UI.WebControls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// A panel for viewing organizational unit info.
	/// </summary>
	public class ViewOrganizationalUnitInfoOperationPanel : AdditionalOperationPanel
	{
		#region nested types

		/// <summary>
		/// A rolled up button  to be used in <b>ViewOrganizationalUnitInfoOperationPanel</b>.
		/// </summary>
		private class OrganizationalUnitInfoRollupButton : RollupButton
		{
			#region constants and fields

			private const string defaultCssClass = "ouInfoRBtn";

			private ValueViewContext valueViewContext;
			private ViewOrganizationalUnitInfoOperationPanel parentPanel;

			// the phone number of directory object
			private TableRow phoneRow;
			private TableCell phoneValueCell;

			// the fax number of directory object
			private TableRow faxRow;
			private TableCell faxValueCell;

			// the address of directory object
			private TableRow addressRow;
			private TableCell addressValueCell;

			// the P.O. Box of directory object
			private TableRow poBoxRow;
			private TableCell poBoxValueCell;

			// the business category of directory object
			private TableRow businessCategoryRow;
			private TableCell businessCategoryValueCell;

			// the manager of directory object
			private TableRow managedByRow;
			private TableCell managedByValueCell;

			// the web page of directory object
			private TableRow homePageRow;
			private TableCell homePageValueCell;

			// the see also attribute of directory object
			private TableRow seeAlsoRow;
			private TableCell seeAlsoValueCell;

			#endregion

			#region construction

			/// <summary>
			/// Creates a new instance of the type.
			/// </summary>
			/// <param name="parentPanel">The parent panel.</param>
			public OrganizationalUnitInfoRollupButton(ViewOrganizationalUnitInfoOperationPanel parentPanel)
			{
				this.parentPanel = parentPanel;
			}

			#endregion

			#region overrides

			/// <summary>
			/// Initializes row and cells for displaying control properties.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnLoad(EventArgs e)
			{
				// Rows are filled only when the button is visible, so a hidden button never reads
				// the target object's properties.
				base.OnLoad(e);

				if (!Visible)
				{
					return;
				}

				// The row and value-cell fields are assigned in PopulateContentPanel, which runs
				// as part of child control creation; without this call they could still be null
				// here.
				EnsureChildControls();

				CreatePropertyControl(
					"telephoneNumber",
					phoneRow,
					phoneValueCell);

				CreatePropertyControl(
					"facsimileTelephoneNumber",
					faxRow,
					faxValueCell);

				// The address row takes its text from five attributes joined by AddressFormatter
				// instead of a single property viewer, so it cannot go through
				// CreatePropertyControl.
				string street = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValue<string>("street");
				string city = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValue<string>("l");
				string state = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValue<string>("st");
				string postalCode = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValue<string>("postalCode");
				string country = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValue<string>("co");

				// The row is hidden only when all five parts are null or empty; if any one has a
				// value, the formatted address is shown, even with gaps.
				if (!(string.IsNullOrEmpty(street) && string.IsNullOrEmpty(city) && string.IsNullOrEmpty(state) && 
					  string.IsNullOrEmpty(postalCode) && string.IsNullOrEmpty(country)))
				{
					AddressFormatter addressFormatter = new AddressFormatter(street, city, state, postalCode, country);
					Label addressLabel = new Label();
					addressLabel.Text = addressFormatter.Format();
					addressValueCell.Controls.Add(addressLabel);
				}
				else
				{
					addressRow.Visible = false;
				}

				CreatePropertyControl(
					"postOfficeBox",
					poBoxRow,
					poBoxValueCell);

				CreatePropertyControl(
					"businessCategory",
					businessCategoryRow,
					businessCategoryValueCell);

				CreatePropertyControl(
					"managedBy",
					managedByRow,
					managedByValueCell);

				CreatePropertyControl(
					"wWWHomePage",
					homePageRow,
					homePageValueCell);

				// seeAlso is multi-valued, so each value gets its own viewer and the viewers are
				// separated by commas.
				string[] seeAlsoValues = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValues<string>("seeAlso");

				// A null array hides the row. An empty array leaves the row visible with no values
				// in it.
				if (seeAlsoValues != null)
				{
					for (int i = 0; i < seeAlsoValues.Length; ++i)
					{
						string value = seeAlsoValues[i];

						// Unlike CreatePropertyControl, a null viewer is not checked for here
						// before it is added to the cell.
						WebControl propertyViewer = CreatePropertyViewer("seeAlso", value);

						seeAlsoValueCell.Controls.Add(propertyViewer);

						// A separator is added after every value except the last; for three values
						// the cell shows "a, b, c".
						if (i != seeAlsoValues.Length - 1)
						{
							seeAlsoValueCell.Controls.Add(new LiteralControl(", "));
						}
					}
				}
				else
				{
					seeAlsoRow.Visible = false;
				}
			}

			/// <summary>
			/// Gets the button default caption.
			/// </summary>
			protected override string DefaultCaption
			{
				get
				{
					return ManageDirectoryStrings.OUInfoLink;
				}
			}

			/// <summary>
			/// Builds the CSS class for this control.
			/// </summary>
			/// <param name="cssClassBuilder">A <see cref="System.Text.StringBuilder"/> object that is used to build CSS class for this control.</param>
			/// <exception cref="T:System.ArgumentNullException"><paramref name="cssClassBuilder"/> is <see langword="null"/>.</exception>
			protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			}

			/// <summary>
			/// Creates and populates the panel that will contain the content.
			/// </summary>
			protected override void PopulateContentPanel()
			{
				// Each row and value cell is kept in a field so that OnLoad can fill it, or hide
				// it, once the target object's values are known.
				Panel panelContent = new Panel();
				ContentPanel.Controls.Add(panelContent);

				panelContent.CssClass = ContentPanelContentCssClass;

				Table table = new Table();
				panelContent.Controls.Add(table);

				//Add telephone number row
				phoneRow = new TableRow();
				table.Rows.Add(phoneRow);

				phoneRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.PhoneNumber));

				phoneValueCell = new TableCell();
				phoneRow.Cells.Add(phoneValueCell);

				//Add faxNumber row
				faxRow = new TableRow();
				table.Rows.Add(faxRow);

				faxRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.Fax));

				faxValueCell = new TableCell();
				faxRow.Cells.Add(faxValueCell);

				//Add address row
				addressRow = new TableRow();
				table.Rows.Add(addressRow);

				addressRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.Address));

				addressValueCell = new TableCell();
				addressRow.Cells.Add(addressValueCell);

				//Add pO Box row
				poBoxRow = new TableRow();
				table.Rows.Add(poBoxRow);

				poBoxRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.POBox));

				poBoxValueCell = new TableCell();
				poBoxRow.Cells.Add(poBoxValueCell);

				//Add business category row
				businessCategoryRow = new TableRow();
				table.Rows.Add(businessCategoryRow);

				businessCategoryRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.BusinessCategory));

				businessCategoryValueCell = new TableCell();
				businessCategoryRow.Cells.Add(businessCategoryValueCell);

				//Add managed by row
				managedByRow = new TableRow();
				table.Rows.Add(managedByRow);

				managedByRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.ManagedBy));

				managedByValueCell = new TableCell();
				managedByRow.Cells.Add(managedByValueCell);

				//Add home page row
				homePageRow = new TableRow();
				table.Rows.Add(homePageRow);

				homePageRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.HomePage));

				homePageValueCell = new TableCell();
				homePageRow.Cells.Add(homePageValueCell);

				//Add see also row
				seeAlsoRow = new TableRow();
				table.Rows.Add(seeAlsoRow);

				seeAlsoRow.Cells.Add(CreateRowTitleCell(ManageDirectoryStrings.SeeAlso));

				seeAlsoValueCell = new TableCell();
				seeAlsoRow.Cells.Add(seeAlsoValueCell);
			}
			#endregion

			/// <summary>
			/// Created on first use and then reused, so every viewer for this button shares one
			/// context for the target object.
			/// </summary>
			private ValueViewContext ValueViewContext
			{
				get
				{
					if (valueViewContext == null)
					{
						valueViewContext = new ValueViewContext((DirectoryObjectInfo)parentPanel.TargetObject);
					}

					return valueViewContext;
				}
			}

			#region utils

			private static TableCell CreateRowTitleCell(string title)
			{
				return new TableCell
				{
					CssClass = "bold align-right"
					, Text = title
					, VerticalAlign = VerticalAlign.Top
				};
			}

			/// <summary>
			/// Hides the whole row when the value processor returns no viewer for the value, so
			/// attributes without a value leave no empty line.
			/// </summary>
			private void CreatePropertyControl(string attributeName, TableRow tableRow, TableCell valueCell)
			{
				string value = ((DirectoryObjectInfo)parentPanel.TargetObject).GetPropertyValue<string>(attributeName);
				WebControl propertyViewer = CreatePropertyViewer(attributeName, value);

				if (propertyViewer == null)
				{
					tableRow.Visible = false;

					return;
				}

				valueCell.Controls.Add(propertyViewer);
			}

			private WebControl CreatePropertyViewer(string attributeName, object value)
			{
				// The processor is looked up by LDAP attribute name, so the name decides how the
				// value is rendered, for example how managedBy or a URL is shown.
				ValueProcessor valueProcessor = ValueProcessorFactory.GetCurrent(Page, true)
					.GetValueProcessor(attributeName);

				return valueProcessor.ViewerAdapter.CreateViewer(ValueViewContext, value, null);
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// When overridden in a derived class, returns presenter for this control.
		/// </summary>
		/// <returns>Presenter for this control.</returns>
		protected override IPresenter CreatePresenter()
		{
			return new ViewOrganizationalUnitInfoOperationPanelPresenter(this);
		}

		/// <summary>
		/// Creates the main control.
		/// </summary>
		/// <param name="parentControl">The parent control.</param>
		/// <returns>A <see cref="Control"/> object.</returns>
		/// <exception cref="T:ArgumentNullException"><paramref name="parentControl"/> is <see langword="null"/>.</exception>
		protected override Control CreateMainControl(Control parentControl)
		{
			if (parentControl == null)
			{
				throw new ArgumentNullException("parentControl");
			}

			// The button keeps a reference to this panel and reads TargetObject from it during its
			// own OnLoad.
			OrganizationalUnitInfoRollupButton organizationalUnitInfoRollupBtn = new OrganizationalUnitInfoRollupButton(this);
			organizationalUnitInfoRollupBtn.ID = "OUInfoRBtn";
			parentControl.Controls.Add(organizationalUnitInfoRollupBtn);
			organizationalUnitInfoRollupBtn.CaptionLabelCssClass = AdditionalOperationLinkCssClass;
			organizationalUnitInfoRollupBtn.DisabledHoverBehavior = true;

			return organizationalUnitInfoRollupBtn;
		}
	}
}
