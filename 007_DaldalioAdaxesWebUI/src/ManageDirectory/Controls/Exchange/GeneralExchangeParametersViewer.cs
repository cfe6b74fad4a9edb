/*
 * Renders the General tab of the Exchange parameters viewer as a passive view. CreateChildControls
 * builds every row and label and hides them. The presenter returned by CreatePresenter receives
 * the parameters through LoadParameters and works on the controls only through the explicit
 * interface members. Each of those getters calls EnsureChildControls first, so the presenter gets
 * built controls even if it runs before the control tree exists. At pre-render the control reads
 * back the visibility left by the presenter to lay out the general rows and the custom-attributes
 * panel.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;

using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Implements the General tab of the Exchange Parameters viewer.
	/// </summary>
	public class GeneralExchangeParametersViewer
		: ExchangeParametersViewer, GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer
	{
		/// <summary>
		/// Appended after the base classes in BuildCssClass, so it adds to the inherited class list
		/// rather than replacing it.
		/// </summary>
		private const string DefaultCssClass = "generalViewer";
		private const string CustomAttributesPanelCssClass = "generalViewer-custAttrPnl";
		private const string CustomAttrTableCssClass = "generalViewer-custAttrTbl";
		private const string AdditionalPropertiesPanelCssClass = "generalViewer-addPropsPnl"; 

		/// <summary>
		/// Holds the seven general string rows, each in its own table. CreatePropertyTable also
		/// adds every table it makes to this panel before returning it.
		/// </summary>
		private Panel generalPropertiesPanel;

		/// <summary>
		/// OnPreRender and MarkFirstRow check these seven rows in the order declared here. The
		/// first visible row in that order is treated as the top of the tab.
		/// </summary>
		private ExchangeStringPropertyRow aliasRow;
		private ExchangeStringPropertyRow simpleDisplayNameRow;
		private ExchangeStringPropertyRow expansionServerRow;
		private ExchangeStringPropertyRow useMapiRichTextFormatRow;
		private ExchangeStringPropertyRow hideFromAddressListRow;
		private ExchangeStringPropertyRow sendOofMessageToOriginatorRow;
		private ExchangeStringPropertyRow deliveryReportsRow;

		/// <summary>
		/// Nested inside customAttributesPanel. Its ContentPanel hosts customAttributesTable, which
		/// receives rows through AddCustomAttribute.
		/// </summary>
		private CollapsablePanel customAttributesCollapsablePanel;
		private Panel customAttributesPanel;
		private ExchangePropertiesTable customAttributesTable;

		private Panel additionalPropertiesPanel;

		private ExchangePropertyRow mailboxDatabaseRow;
		/// <summary>
		/// Unlike the other titles, which are passed to CreatePropertyViewRow as plain strings,
		/// this title is kept as a label so OnPreRender can change its text after the presenter has
		/// run.
		/// </summary>
		private Label mailboxDatabaseTitleLabel;
		private Label mailboxDatabaseLabel;

		private ExchangePropertyRow archiveDatabaseRow;
		private Label archiveDatabaseLabel;

		private ExchangePropertyRow administrativeGroupRow;
		private Label administrativeGroupLabel;

		/// <summary>
		/// Written only through the interface setter and read in OnPreRender. It decides which
		/// resource string titles the mailbox database row.
		/// </summary>
		private bool hasOnlineMailbox;

		#region Public implementations

		/// <summary>
		/// Loads exchange parameters.
		/// </summary>
		/// <param name="parameters">The object that provides access to general Exchange parameters.</param>
		protected override void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			((GeneralExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
		}

		#endregion

		#region GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer Implementation

		/// <summary>
		/// This getter and the ones below share one pattern: build the child controls on first
		/// access, then return the field. Without the EnsureChildControls call, the presenter could
		/// receive null before CreateChildControls has run.
		/// </summary>
		Daldalio.Adaxes.Web.Common.Controls.ILabel GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.MailboxDatabaseLabel
		{
			get
			{
				EnsureChildControls();
				return mailboxDatabaseLabel;
			}
		}

		Daldalio.Adaxes.Web.Common.Controls.ILabel GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.AdministrativeGroupLabel
		{
			get
			{
				EnsureChildControls();
				return administrativeGroupLabel;
			}
		}

		Daldalio.Adaxes.Web.Common.Controls.ILabel GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.ArchiveDatabaseLabel
		{
			get
			{
				EnsureChildControls();
				return archiveDatabaseLabel;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.AliasRow
		{
			get 
			{
				EnsureChildControls();
				return aliasRow;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.SimpleDisplayNameRow
		{
			get 
			{
				EnsureChildControls();
				return simpleDisplayNameRow;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.ExpansionServerRow
		{
			get 
			{
				EnsureChildControls();
				return expansionServerRow;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.UseMapiRichTextFormatRow
		{
			get 
			{
				EnsureChildControls();
				return useMapiRichTextFormatRow;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.HideFromAddressListRow
		{
			get 
			{
				EnsureChildControls();
				return hideFromAddressListRow;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.SendOofMessageToOriginatorRow
		{
			get 
			{
				EnsureChildControls();
				return sendOofMessageToOriginatorRow;
			}
		}

		IExchangeStringPropertyRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.DeliveryReportsRow
		{
			get 
			{
				EnsureChildControls();
				return deliveryReportsRow;
			}
		}

		Daldalio.Adaxes.Web.Common.Controls.ITableRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.MailboxDatabaseRow
		{
			get 
			{
				EnsureChildControls();
				return mailboxDatabaseRow;
			}
		}

		Daldalio.Adaxes.Web.Common.Controls.ITableRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.ArchiveDatabaseRow
		{
			get 
			{
				EnsureChildControls();
				return archiveDatabaseRow;
			}
		}

		Daldalio.Adaxes.Web.Common.Controls.ITableRow GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.AdministrativeGroupRow
		{
			get 
			{
				EnsureChildControls();
				return administrativeGroupRow;
			}
		}

		Daldalio.Adaxes.Web.Common.Controls.IPanel GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.CustomAttributesPanel
		{
			get 
			{
				EnsureChildControls();
				return customAttributesPanel;
			}
		}

		/// <summary>
		/// This property needs no EnsureChildControls call because it stores a plain flag and
		/// touches no child control.
		/// </summary>
		bool GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.HasOnlineMailbox
		{
			get
			{
				return hasOnlineMailbox;
			}
			set
			{
				hasOnlineMailbox = value;
			}
		}

		void GeneralExchangeParametersViewerPresenter._IGeneralExchangeParametersViewer.AddCustomAttribute(
			string attributeName, string attributeValue, bool addSeparator)
		{
			EnsureChildControls();
			// The value is HTML-encoded and wrapped in a LiteralControl, so markup in an attribute
			// value shows as text. The attribute name is passed on unencoded. Rows appear in the
			// order the presenter adds them.
			customAttributesTable.AddRow(attributeName, new LiteralControl(HttpUtility.HtmlEncode(attributeValue)), false, addSeparator);
		}
		#endregion

		#region Control loading/unloading overriden members

		/// <summary>
		/// The controls must be populated before the Visible assignments below, because those
		/// assignments dereference the fields PopulateGeneralProperties creates. Every row, the
		/// custom-attributes panel and the edit link start hidden, so only what the presenter turns
		/// on is rendered.
		/// </summary>
		protected override void CreateChildControls()
		{
			PopulateGeneralProperties();
			AddEditButton();

			aliasRow.Visible = false;
			simpleDisplayNameRow.Visible = false;
			expansionServerRow.Visible = false;
			useMapiRichTextFormatRow.Visible = false;
			hideFromAddressListRow.Visible = false;
			sendOofMessageToOriginatorRow.Visible = false;
			deliveryReportsRow.Visible = false;
			mailboxDatabaseRow.Visible = false;
			archiveDatabaseRow.Visible = false;
			administrativeGroupRow.Visible = false;
			customAttributesPanel.Visible = false;
			EditLinkVisible = false;
			base.CreateChildControls();
		}

		protected override void OnPreRender(EventArgs e)
		{
			// True when at least one of the seven general rows was left visible. For example, if
			// only custom attributes were loaded, this is false and the custom-attributes panel is
			// rendered without collapsing.
			bool generalPropertiesVisible =
				aliasRow.Visible ||
				simpleDisplayNameRow.Visible ||
				expansionServerRow.Visible ||
				useMapiRichTextFormatRow.Visible ||
				hideFromAddressListRow.Visible ||
				sendOofMessageToOriginatorRow.Visible ||
				deliveryReportsRow.Visible;

			// The panel is never collapsible in print view.
			customAttributesCollapsablePanel.IsCollapsable = generalPropertiesVisible && !PrintView;

			// Runs here, after the presenter has set visibility, because the first visible row
			// cannot be known earlier.
			MarkFirstRow();

			// When no online mailbox is flagged, the title keeps the MailboxDatabase text assigned
			// in PopulateGeneralProperties.
			if (hasOnlineMailbox)
			{
				mailboxDatabaseTitleLabel.Text = global::Resources.ManageDirectoryStrings.MailboxLocation;
			}

			base.OnPreRender(e);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			// Checked before delegating, so a null builder fails here rather than inside the base
			// class.
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			Daldalio.Adaxes.Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new GeneralExchangeParametersViewerPresenter(this);
		}

		#endregion Control loading/unloading overriden members

		#region Render Helpers

		/// <summary>
		/// Adds three panels in this order: general properties, custom attributes, then additional
		/// properties. Within the additional panel the row order is mailbox database,
		/// administrative group, archive database, which differs from the field declaration order.
		/// </summary>
		private void PopulateGeneralProperties()
		{
			generalPropertiesPanel = new Panel();
			Controls.Add(generalPropertiesPanel);

			aliasRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.Alias);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(aliasRow, true));

			simpleDisplayNameRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.DisplayName);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(simpleDisplayNameRow, true));

			expansionServerRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.ExpansionServer);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(expansionServerRow, true));

			useMapiRichTextFormatRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.UseMapiRichTextFormat);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(useMapiRichTextFormatRow, true));

			hideFromAddressListRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.HideFromExchangeAddrLists);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(hideFromAddressListRow, true));

			sendOofMessageToOriginatorRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.SendOutOfOfficeMessageToOriginator);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(sendOofMessageToOriginatorRow, true));

			deliveryReportsRow = new ExchangeStringPropertyRow(
				global::Resources.ManageDirectoryStrings.DeliveryReports);

			generalPropertiesPanel.Controls.Add(CreatePropertyTable(deliveryReportsRow, true));

			customAttributesPanel = new Panel();
			Controls.Add(customAttributesPanel);

			customAttributesPanel.CssClass = CustomAttributesPanelCssClass;

			customAttributesCollapsablePanel = new CollapsablePanel();
			customAttributesCollapsablePanel.ID = "CustAttrPnl";
			customAttributesPanel.Controls.Add(customAttributesCollapsablePanel);

			customAttributesCollapsablePanel.Title = global::Resources.ManageDirectoryStrings.CustomAttributes;
			customAttributesCollapsablePanel.TitleIconVisible = false;
			// Appends to the existing class list instead of assigning, keeping whatever classes
			// CollapsablePanel already set. The leading space separates the new names.
			customAttributesCollapsablePanel.ContentPanel.CssClass += " defaultPane pane";

			customAttributesTable = new ExchangePropertiesTable();
			customAttributesCollapsablePanel.ContentPanel.Controls.Add(customAttributesTable);
			customAttributesTable.CssClass = CustomAttrTableCssClass;

			additionalPropertiesPanel = new Panel();
			Controls.Add(additionalPropertiesPanel);

			additionalPropertiesPanel.CssClass = AdditionalPropertiesPanelCssClass;

			mailboxDatabaseTitleLabel = new Label();
			mailboxDatabaseTitleLabel.Text = 
				global::Resources.ManageDirectoryStrings.MailboxDatabase;
			
			mailboxDatabaseLabel = new Label();

			// Uses the overload that takes a label as the title, which lets OnPreRender retitle
			// this row. The other two additional rows pass a resource string.
			mailboxDatabaseRow = CreatePropertyViewRow(mailboxDatabaseTitleLabel, mailboxDatabaseLabel, false);

			// Each value label takes its width from a resource string rather than a CSS class.
			mailboxDatabaseLabel.Style.Add(HtmlTextWriterStyle.Width,
				global::Resources.ManageDirectoryStrings.MailboxDatabaseViewerWidth);

			// Additional rows are created without a separator, unlike the general rows.
			additionalPropertiesPanel.Controls.Add(
				CreatePropertyTable(mailboxDatabaseRow, false));

			administrativeGroupLabel = new Label();

			administrativeGroupRow = CreatePropertyViewRow(
				global::Resources.ManageDirectoryStrings.AdministrativeGroup,
				administrativeGroupLabel, false);

			administrativeGroupLabel.Style.Add(HtmlTextWriterStyle.Width,
				global::Resources.ManageDirectoryStrings.AdministarativeGroupViewerWidth);

			additionalPropertiesPanel.Controls.Add(
				CreatePropertyTable(administrativeGroupRow, false));

			archiveDatabaseLabel = new Label();

			archiveDatabaseRow = CreatePropertyViewRow(
				global::Resources.ManageDirectoryStrings.ArchiveDatabase,
				archiveDatabaseLabel, false);

			archiveDatabaseLabel.Style.Add(HtmlTextWriterStyle.Width,
				global::Resources.ManageDirectoryStrings.ArchiveDatabaseViewerWidth);

			additionalPropertiesPanel.Controls.Add(
				CreatePropertyTable(archiveDatabaseRow, false));
		}

		/// <summary>
		/// Wraps a single row in its own table. Callers add the returned table to the panel where
		/// it belongs.
		/// </summary>
		private ExchangePropertiesTable CreatePropertyTable(ExchangePropertyRow row, bool separator)
		{
			ExchangePropertiesTable table = new ExchangePropertiesTable();
			generalPropertiesPanel.Controls.Add(table);

			table.AddRow(row, separator);
			return table;
		}

		/// <summary>
		/// Gives the "firstRow" class to the first visible row in the order alias, display name,
		/// expansion server, MAPI format, hide from address lists, out-of-office, delivery reports.
		/// For example, with alias and display name hidden and expansion server shown, only
		/// expansion server gets the class. If no row is visible, nothing changes. The assignment
		/// replaces the row's CssClass, and the method never clears the class from other rows.
		/// </summary>
		private void MarkFirstRow()
		{
			if (aliasRow.Visible)
			{
				aliasRow.CssClass = "firstRow";
			}
			else
			{
				if (simpleDisplayNameRow.Visible)
				{
					simpleDisplayNameRow.CssClass = "firstRow";
				}
				else
				{
					if (expansionServerRow.Visible)
					{
						expansionServerRow.CssClass = "firstRow";
					}
					else
					{
						if (useMapiRichTextFormatRow.Visible)
						{
							useMapiRichTextFormatRow.CssClass = "firstRow";
						}
						else
						{
							if (hideFromAddressListRow.Visible)
							{
								hideFromAddressListRow.CssClass = "firstRow";
							}
							else
							{
								if (sendOofMessageToOriginatorRow.Visible)
								{
									sendOofMessageToOriginatorRow.CssClass = "firstRow";
								}
								else
								{
									if (deliveryReportsRow.Visible)
									{
										deliveryReportsRow.CssClass = "firstRow";
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion Render Helpers
	}
}
