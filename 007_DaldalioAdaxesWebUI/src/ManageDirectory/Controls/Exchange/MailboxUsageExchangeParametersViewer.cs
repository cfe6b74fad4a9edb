/*
 * Shows mailbox usage read-only: size usage, last logon details, storage quotas and deleted item
 * retention, each in its own panel, plus an error panel for usage information. CreateChildControls
 * builds these in that order, hides every section and the error panel, and adds the edit button at
 * the end. LoadParameters forwards the parameter object to the presenter made by CreatePresenter.
 * The presenter reads the panels, rows and labels through interface properties (three of them
 * public), each of which calls EnsureChildControls first, and it decides what to show and which
 * text to fill in.
 */
using System;
using System.Text;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Exposes individual rows and labels as well as whole panels, so the presenter can hide one
    /// row, such as the never-logged-in row, while the rest of its section stays visible.
    /// </summary>
    public class MailboxUsageExchangeParametersViewer : ExchangeParametersViewer,
        MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer
    {
        /// <summary>
        /// Appended to the class list by BuildCssClass after the base classes.
        /// </summary>
        private const string DefaultCssClass = "mailboxUsageViewer";
        /// <summary>
        /// Put on the inner panels that hold property tables, not on the outer section panels,
        /// which use PropertySetPanelCssClass.
        /// </summary>
        private const string ViewerPanelCssClass = "mailboxUsageViewer-viewerPnl";

        //---------------- usage info -------------------
        private Panel sizeUsagePanel;
        /// <summary>
        /// The only child of sizeUsagePanel, which has no CSS class of its own.
        /// </summary>
        private SizeUsageControl sizeUsageControl;

        /// <summary>
        /// Outer container of the last logon section; hiding it hides the title and every row below
        /// it.
        /// </summary>
        private Panel lastLogonPanel;
        private TitlePanel lastLogonTitlePanel;
        /// <summary>
        /// Built from two separate labels; the title label gets no text here, so its text has to
        /// come through LastLogonDateTitleLabel.
        /// </summary>
        private TableRow lastLogonDateRow;
        private Label lastLogonDateTitleLabel;
        private Label lastLogonDateValueLabel;
        /// <summary>
        /// Kept alongside its value label so the row can be shown or hidden on its own.
        /// </summary>
        private TableRow loggedOnByRow;
        private Label loggedOnByLabel;
        /// <summary>
        /// A row with a title and no value control, so it acts as a fixed message whose only state
        /// is whether it is shown.
        /// </summary>
        private TableRow neverLoggedRow;

        /// <summary>
        /// All three rows sit in the one table inside retentionPanel and are set through the public
        /// properties below.
        /// </summary>
        private ExchangeStringPropertyRow keepDeletedItemsRow;
        private ExchangeStringPropertyRow dontDeleteUntilBackupRow;
        private ExchangeStringPropertyRow deletedItemRetentionDefaultsRow;

        /// <summary>
        /// Added directly to this control, after the size and last logon panels and outside them,
        /// so it can be shown while those sections stay hidden.
        /// </summary>
        private ErrorMessagePanel usageInfoErrorPanel;
        //--------------- end usage info ----------------- 

        //------------------ quotas ---------------------
        private Panel storageQuotasPanel;
        /// <summary>
        /// Holds only a fixed use-defaults label; it and quotasPanel are both children of
        /// storageQuotasPanel, so the outer panel gates both.
        /// </summary>
        private Panel storageQuotasDefaultsPanel;
        /// <summary>
        /// Holds the quota table; of its rows only the value labels are kept, so the table shows or
        /// hides as a whole through this panel.
        /// </summary>
        private Panel quotasPanel;

        /// <summary>
        /// Value labels of the three quota rows; their text is left empty here.
        /// </summary>
        private Label issueWarningLabel;
        private Label prohibitSendLabel;
        private Label prohibitSendReceiveLabel;
        //--------------- end quotas --------------------

        //------------ Deleted Item Retention-----------
        private Panel deletedItemRetentionPanel;
        /// <summary>
        /// Nested in an inner styled panel within deletedItemRetentionPanel, so both this panel and
        /// the outer one must be visible for the retention rows to render.
        /// </summary>
        private Panel retentionPanel;
        //---------- End Deleted Item Retention ---------

        protected override IPresenter CreatePresenter()
        {
            // LoadParameters casts Presenter back to this concrete type, so the two methods must
            // agree.
            return new MailboxUsageExchangeParametersViewerPresenter(this);
        }

        protected override void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            ((MailboxUsageExchangeParametersViewerPresenter)Presenter).LoadParameters(parameters);
        }

        #region IMailboxUsageExchangeParametersViewer Members

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.SizeUsagePanel
        {
            get
            {
                // EnsureChildControls runs CreateChildControls if it has not yet run, so this
                // getter and every one like it returns a built control, not null, even when read
                // before the page would create children.
                EnsureChildControls();
                return sizeUsagePanel;
            }
        }

        ISizeUsageControl MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.SizeUsageControl
        {
            get
            {
                EnsureChildControls();
                return sizeUsageControl;
            }
        }

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LastLogonPanel
        {
            get
            {
                EnsureChildControls();
                return lastLogonPanel;
            }
        }

        ITitlePanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LastLogonTitlePanel
        {
            get
            {
                EnsureChildControls();
                return lastLogonTitlePanel;
            }
        }

        ITableRow MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LastLogonDateRow
        {
            get
            {
                EnsureChildControls();
                return lastLogonDateRow;
            }
        }

        ILabel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LastLogonDateTitleLabel
        {
            get
            {
                EnsureChildControls();
                return lastLogonDateTitleLabel;
            }
        }

        ILabel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LastLogonDateValueLabel
        {
            get
            {
                EnsureChildControls();
                return lastLogonDateValueLabel;
            }
        }

        ITableRow MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LoggedOnByRow
        {
            get
            {
                EnsureChildControls();
                return loggedOnByRow;
            }
        }

        ILabel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.LoggedOnByLabel
        {
            get
            {
                EnsureChildControls();
                return loggedOnByLabel;
            }
        }

        ITableRow MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.NeverLoggedRow
        {
            get
            {
                EnsureChildControls();
                return neverLoggedRow;
            }
        }

        public IExchangeStringPropertyRow KeepDeletedItemsRow
        {
            get
            {
                // Public rather than explicit, but it uses the same lazy creation as the interface
                // getters.
                EnsureChildControls();
                return keepDeletedItemsRow;
            }
        }

        public IExchangeStringPropertyRow DontDeleteUntilBackupRow
        {
            get
            {
                EnsureChildControls();
                return dontDeleteUntilBackupRow;
            }
        }

        public IExchangeStringPropertyRow DeletedItemRetentionDefaultsRow
        {
            get
            {
                EnsureChildControls();
                return deletedItemRetentionDefaultsRow;
            }
        }

        IErrorMessagePanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.UsageInfoErrorPanel
        {
            get
            {
                // Lazily builds the children; the panel itself starts hidden in
                // AddUsageInfoControls.
                EnsureChildControls();
                return usageInfoErrorPanel;
            }
        }

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.StorageQuotasPanel
        {
            get
            {
                EnsureChildControls();
                return storageQuotasPanel;
            }
        }

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.StorageQuotasDefaultsPanel
        {
            get
            {
                // Returns the panel holding the fixed use-defaults label, which
                // CreateChildControls hides at start.
                EnsureChildControls();
                return storageQuotasDefaultsPanel;
            }
        }

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.QuotasPanel
        {
            get
            {
                EnsureChildControls();
                return quotasPanel;
            }
        }

        ILabel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.IssueWarningLabel
        {
            get 
            { 
                EnsureChildControls();
                return issueWarningLabel; 
            }
        }

        ILabel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.ProhibitSendLabel
        {
            get 
            { 
                EnsureChildControls();
                return prohibitSendLabel; 
            }
        }

        ILabel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.ProhibitSendReceiveLabel
        {
            get 
            { 
                EnsureChildControls();
                return prohibitSendReceiveLabel; 
            }
        }

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.DeletedItemRetentionPanel
        {
            get
            {
                EnsureChildControls();
                return deletedItemRetentionPanel;
            }
        }

        IPanel MailboxUsageExchangeParametersViewerPresenter._IMailboxUsageExchangeParametersViewer.RetentionPanel
        {
            get
            {
                EnsureChildControls();
                return retentionPanel;
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            // Base children are added first, so every section here follows them in the control
            // tree.
            base.CreateChildControls();

            // The order of these three calls sets the render order: size usage, last logon and
            // error panel, then quotas, then retention.
            AddUsageInfoControls();
            AddStorageQuotasPanel();
            AddDeletedItemRetentionPanel();
            
            // Every section starts hidden here, and the error panel is hidden in
            // AddUsageInfoControls. Inner panels such as retentionPanel are not hidden and depend
            // on their parents being shown.
            sizeUsagePanel.Visible = false;            
            lastLogonPanel.Visible = false;
            storageQuotasPanel.Visible = false;
            storageQuotasDefaultsPanel.Visible = false;
            quotasPanel.Visible = false;
            deletedItemRetentionPanel.Visible = false;

            // Added after all sections, so the edit button renders last.
            AddEditButton();
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                // Rejects a null builder before the base or HtmlUtils use it.
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        private void AddUsageInfoControls()
        {
            // The error panel is created after these two panels, so it renders below them.
            AddSizeUsagePanel();
            AddLastLogonPanel();

            // error panel
            usageInfoErrorPanel = new ErrorMessagePanel();
            // Hidden at once, unlike the section panels, which are hidden later in
            // CreateChildControls.
            Controls.Add(usageInfoErrorPanel);
            usageInfoErrorPanel.Visible = false;
        }

        private void AddSizeUsagePanel()
        {
            sizeUsagePanel = new Panel();
            // Unlike the other sections, this panel gets no CSS class.
            Controls.Add(sizeUsagePanel);            

            sizeUsageControl = new SizeUsageControl();
            // A fixed ID keeps the control's naming stable across postbacks.
            sizeUsageControl.ID = "SizeUsage";
            sizeUsagePanel.Controls.Add(sizeUsageControl);
        }

        private void AddLastLogonPanel()
        {
            lastLogonPanel = new Panel();
            Controls.Add(lastLogonPanel);
            // The outer panel uses the shared property-set class, and the inner panel below uses
            // ViewerPanelCssClass.
            lastLogonPanel.CssClass = PropertySetPanelCssClass;

            //   Last Logon
            lastLogonTitlePanel = CreateTitlePanel(ManageDirectoryStrings.LastLogon, true);
            lastLogonPanel.Controls.Add(lastLogonTitlePanel);

            // Properties
            Panel lastLogonPropSetPanel = new Panel();
            lastLogonPanel.Controls.Add(lastLogonPropSetPanel);
            // The inner panel is local, so only the outer panel and the rows can be controlled
            // from outside.
            lastLogonPropSetPanel.CssClass = ViewerPanelCssClass;

            ExchangePropertiesTable propertyTable = new ExchangePropertiesTable();
            lastLogonPropSetPanel.Controls.Add(propertyTable);

            // Last Logon Date row
            lastLogonDateValueLabel = new Label();
            lastLogonDateTitleLabel = new Label();
            // This row is built by CreatePropertyViewRow from two labels and then added to Rows by
            // hand, while the rows below are created by the table's AddRow.
            lastLogonDateRow = CreatePropertyViewRow(lastLogonDateTitleLabel, lastLogonDateValueLabel, false);
            propertyTable.Rows.Add(lastLogonDateRow);

            // Logged on By row 
            loggedOnByLabel = new Label();
            // The row returned by AddRow is kept so the presenter can toggle it, and its value
            // label is kept so the presenter can set its text.
            loggedOnByRow = propertyTable.AddRow(ManageDirectoryStrings.LoggedOnBy, loggedOnByLabel, false, false);

            // Never logged into ...            
            neverLoggedRow = propertyTable.AddRow(ManageDirectoryStrings.MailboxNeverLoggedInto, null, false, false);
        }

        private void AddStorageQuotasPanel()
        {
            storageQuotasPanel = new Panel();
            Controls.Add(storageQuotasPanel);
            storageQuotasPanel.CssClass = PropertySetPanelCssClass;

            // Stotage quotas title panel
            Panel titlePanel = CreateTitlePanel(ManageDirectoryStrings.StorageQuotasTitle, true);
            storageQuotasPanel.Controls.Add(titlePanel);

            // use defaults
            storageQuotasDefaultsPanel = new Panel();
            storageQuotasPanel.Controls.Add(storageQuotasDefaultsPanel);
            // Styled with the base class's ExPropertyViewPanelCssClass, not ViewerPanelCssClass.
            storageQuotasDefaultsPanel.CssClass = ExPropertyViewPanelCssClass;
            
            Label useDefaultsLbl = new Label();
            storageQuotasDefaultsPanel.Controls.Add(useDefaultsLbl);
            // Static text that the presenter never changes; it can only show or hide it through
            // storageQuotasDefaultsPanel.
            useDefaultsLbl.Text = ManageDirectoryStrings.UseMailboxDatabaseDefaults;
            useDefaultsLbl.CssClass = "defaultValueLabel";

            // quotas panel
            quotasPanel = new Panel();
            storageQuotasPanel.Controls.Add(quotasPanel);
            // Only quotasPanel carries ViewerPanelCssClass; the defaults panel beside it has a
            // different class.
            quotasPanel.CssClass = ViewerPanelCssClass;   
                     
            // Properties
            ExchangePropertiesTable propertyTable = new ExchangePropertiesTable();
            quotasPanel.Controls.Add(propertyTable);

            issueWarningLabel = new Label();
            // The row returned by AddRow is dropped, so this row can't be hidden alone; only its
            // value label is exposed.
            propertyTable.AddRow(ManageDirectoryStrings.IssueWarningAt, issueWarningLabel, false, false);

            prohibitSendLabel = new Label();
            propertyTable.AddRow(ManageDirectoryStrings.ProhibitSendAt, prohibitSendLabel, false, false);

            prohibitSendReceiveLabel = new Label();
            // The third quota row follows the same pattern: the label is kept and the row is
            // dropped.
            propertyTable.AddRow(ManageDirectoryStrings.ProhibitSendAndReceiveAt, prohibitSendReceiveLabel, false, false);
        }

        private void AddDeletedItemRetentionPanel()
        {
            deletedItemRetentionPanel = new Panel();
            Controls.Add(deletedItemRetentionPanel);
            // The same outer class as the last logon and quotas sections, so all three share one
            // section style.
            deletedItemRetentionPanel.CssClass = PropertySetPanelCssClass;

            //    Deleted Items Retention
            Panel titlePanel = CreateTitlePanel(ManageDirectoryStrings.DeletedItemsRetention, true);
            deletedItemRetentionPanel.Controls.Add(titlePanel);

            // Retentions properties
            Panel retentionPropertiesPanel = new Panel();
            deletedItemRetentionPanel.Controls.Add(retentionPropertiesPanel);
            // The styled wrapper sits between the outer section panel and retentionPanel;
            // retentionPanel itself gets no class.
            retentionPropertiesPanel.CssClass = ViewerPanelCssClass;

            // Retention panel
            retentionPanel = new Panel();
            retentionPropertiesPanel.Controls.Add(retentionPanel);

            ExchangePropertiesTable propertyTable = new ExchangePropertiesTable();
            retentionPanel.Controls.Add(propertyTable);

            // Keep Deleted Items For (days)
            keepDeletedItemsRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.KeepDeletedItemsForDays);
            // The row object is built first and kept in a field, then added to the table, so the
            // presenter can set its value later through the public property.
            propertyTable.AddRow(keepDeletedItemsRow, false);

            // Don't permanently delete items until the mailbox database has been backed up
            dontDeleteUntilBackupRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.DontPermanentlyDeleteItemsUntilDatabaseBackUp);
            propertyTable.AddRow(dontDeleteUntilBackupRow, false);
            // Only this row gets LongTilePropertyRowCssClass; its title resource is much longer
            // than those of the other two rows.
            HtmlUtils.AddCssClass(dontDeleteUntilBackupRow, LongTilePropertyRowCssClass);

            // Use mailbox database defaults
            deletedItemRetentionDefaultsRow = new ExchangeStringPropertyRow(ManageDirectoryStrings.UseMailboxDatabaseDefaults);
            propertyTable.AddRow(deletedItemRetentionDefaultsRow, false);
        }
    }
}
