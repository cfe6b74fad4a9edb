/*
 * Edits a mailbox archive's name, quota and warning quota, and shows its status, database and
 * quota usage as read-only data. LoadData takes a snapshot of the archive feature into a
 * serializable ControlStateData object. That snapshot is kept in control state across postbacks,
 * and OnPreRender copies it into the status and database labels and the usage control.
 * PopulateContentPanel builds the control tree. Both quota editors are limited to 0–2047 GB, and a
 * compare validator keeps the warning quota at or below the quota. ApplyAccessControlRestrictions
 * and ApplyExchangeVersionRestrictions only disable editors or hide rows. Each of them calls
 * EnsureChildControls, so they can run before rendering.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WebLabel = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using WebPanel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using WebTextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using WebTable = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableCell = System.Web.UI.WebControls.TableCell;
using ValidatorDisplay = System.Web.UI.WebControls.ValidatorDisplay;
using Collections = System.Collections.Generic;

using Adsi = Daldalio.Adaxes.Adsi;
using AdsiExchange = Daldalio.Adaxes.Adsi.Exchange;

using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange {
	using Interop = Daldalio.Adaxes.Interop.Adsi;

	/// <summary>
	/// Represents Archiving Feature properties dialog.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ArchivingFeatureDialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ArchivingFeatureDialog")]
	public class ArchivingFeatureDialog : MailboxFeaturePropertiesDialog {

		#region Constants

		/// <summary>
		/// These bounds are in gigabytes; InitQuotaEditor applies them to both editors and also
		/// uses them in the out-of-range message.
		/// </summary>
		private const double QuotaMinValueGB = 0;
		private const double QuotaMaxValueGB = 2047D;

		private const string DefaultCssClass = "archivingFeatureDlg";

		private const string ArchiveNameTextBoxCssClass = "archivingFeatureDlg-archiveNameTB";
		private const string StorageQuotaPanelCssClass = "archivingFeatureDlg-storageQuotaPnl";
		private const string StorageQuotaLeftPanelCssClass = "archivingFeatureDlg-storageQuotaLPnl";
		private const string StorageQuotaEditorsPanelCssClass = "archivingFeatureDlg-storageQuotaEditPnl";
		private const string QuotaEditorCssClass = "archivingFeatureDlg-quotaEditor";
		private const string IssueWarningEditorCssClass = "archivingFeatureDlg-issueWarningEditor";
		private const string ArchiveInfoPanelCssClass = "archivingFeatureDlg-archInfoPnl";
		private const string PropertyNameCellCssClass = "archivingFeatureDlg-propNameCell";
		private const string StorageQuotaRightPanelCssClass = "archivingFeatureDlg-storageQuotaRPnl";
		private const string QuotaUsagePanelCssClass = "archivingFeatureDlg-quotaUsagePnl";
		private const string SizeUsageControlCssClass = "archivingFeatureDlg-sizeUsageCtrl";

		#endregion

		#region Controls

		/// <summary>
		/// These controls are created in PopulateContentPanel. The restriction methods and
		/// OnPreRender use them only after calling EnsureChildControls.
		/// </summary>
		private TextBox archiveNameTextBox;
		private RequiredValidator archiveNameReqValidator;
		private WebPanel storageQuotaEditorsPanel;
		private ByteQuantifiedSizeEditor quotaEditor;
		private ByteQuantifiedSizeEditor issueWarningEditor;
		private CompareValidator quotaCompareValidator;
		private WebLabel statusValueLabel;
		private WebLabel databaseValueLabel;
		private TableRow databaseRow;
		private SizeUsageControl quotaUsage;
		/// <summary>
		/// This is the only data the control saves itself. It is null until LoadData runs or
		/// LoadControlState restores it on a postback.
		/// </summary>
		private ControlStateData controlStateData;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ArchivingFeatureDialog"/> class.
		/// </summary>
		public ArchivingFeatureDialog() {
			this.DialogWidth = 540;
		}

		#endregion

		#region Overriden protected methods

		/// <summary>
		/// Override of ASP.NET OnInit.
		/// </summary>
		/// <param name="e">Event argument</param>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// Without this registration ASP.NET does not call SaveControlState and
			// LoadControlState, so the archive snapshot would be lost on every postback.
			this.Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// Fill in the dialog controls with actual data.
		/// </summary>
		/// <param name="e">Event argument.</param>
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// With no snapshot, nothing is loaded and the status, database and usage displays keep
			// their defaults.
			if (this.controlStateData != null) {
				// The labels and usage control are created in PopulateContentPanel, so the tree
				// must exist before they are written.
				this.EnsureChildControls();
				this.databaseValueLabel.Text = this.controlStateData.DatabaseName;
				// A state outside these five values leaves the status label text unchanged.
				switch (this.controlStateData.State) {
					case Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_NONE:
						this.statusValueLabel.Text = global::Resources.ManageDirectoryStrings.MailboxArchiveStatusNone;
						break;
					case Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_LOCAL:
						this.statusValueLabel.Text = global::Resources.ManageDirectoryStrings.MailboxArchiveStatusLocal;
						break;
					case Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_HOSTEDPROVISIONED:
						this.statusValueLabel.Text = global::Resources.ManageDirectoryStrings.MailboxArchiveStatusHostedProvisioned;
						break;
					case Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_HOSTEDPENDING:
						this.statusValueLabel.Text = global::Resources.ManageDirectoryStrings.MailboxArchiveStatusHostedPending;
						break;
					case Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ONPREMISE:
						this.statusValueLabel.Text = global::Resources.ManageDirectoryStrings.MailboxArchiveStatusOnPremise;
						break;
				}
				// Each getter builds a new AdmByteQuantifiedSize from the stored byte count, so
				// the usage control receives separate objects rather than the snapshot's fields.
				this.quotaUsage.WarningQuota = this.controlStateData.WarningQuota;
				this.quotaUsage.UsedSize = this.controlStateData.Size;
				this.quotaUsage.TotalQuota = this.controlStateData.TotalQuota;
			}
		}

		/// <summary>
		/// Implementation of
		/// <see cref="Control.LoadControlState"/> method.
		/// </summary>
		/// <param name="savedState">Control state.</param>
		protected override void LoadControlState(object savedState) {
			// The cast throws InvalidCastException if the saved object is not a ControlStateData.
			this.controlStateData = (ControlStateData)savedState;
		}

		/// <summary>
		/// Implementation of
		/// <see cref="Control.SaveControlState"/> method.
		/// </summary>
		/// <returns>Control state.</returns>
		protected override object SaveControlState() {
			// This returns null when no data was loaded; otherwise ControlStateData must be
			// serializable, which its attribute provides.
			return this.controlStateData;
		}

		/// <summary>
		/// Populate the content panel with child web controls.
		/// </summary>
		protected override void PopulateContentPanel() {
			// The base content is added first, and the archive controls follow it in the same
			// content panel.
			base.PopulateContentPanel();

			WebPanel archiveNamePanel = new WebPanel();
			this.ContentPanel.Controls.Add(archiveNamePanel);
			WebLabel archiveNameLabel = new WebLabel();
			archiveNamePanel.Controls.Add(archiveNameLabel);
			archiveNameLabel.Text = global::Resources.ManageDirectoryStrings.Name;

			// The validator below refers to this ID through ControlToValidate, so the ID must be
			// set first.
			archiveNameTextBox = new TextBox();
			archiveNameTextBox.ID = "ANameTBox";
			this.ContentPanel.Controls.Add(archiveNameTextBox);
			archiveNameTextBox.CssClass = ArchiveNameTextBoxCssClass + " textBox";

			archiveNameReqValidator = new RequiredValidator();
			archiveNameReqValidator.ID = "ANameReqVal";
			// The validator is added to the panel before InitValidator runs, because InitValidator
			// adds the callout to validator.Parent, which would otherwise be null.
			this.ContentPanel.Controls.Add(archiveNameReqValidator);
			archiveNameReqValidator.ControlToValidate = archiveNameTextBox.ID;
			archiveNameReqValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.EmptyValue;
			InitValidator(archiveNameReqValidator, global::Resources.ManageDirectoryStrings.RequiredFieldMessage);

			// The storage area is split into a left panel, holding the quota editors and the info
			// table, and a right panel, holding the usage pane.
			WebPanel storageQuotaPanel = new WebPanel();
			this.ContentPanel.Controls.Add(storageQuotaPanel);
			storageQuotaPanel.CssClass = StorageQuotaPanelCssClass + " clear";

			WebPanel storageQuotaLeftPanel = new WebPanel();
			storageQuotaPanel.Controls.Add(storageQuotaLeftPanel);
			storageQuotaLeftPanel.CssClass = StorageQuotaLeftPanelCssClass;

			this.storageQuotaEditorsPanel = new WebPanel();
			storageQuotaLeftPanel.Controls.Add(this.storageQuotaEditorsPanel);
			this.storageQuotaEditorsPanel.CssClass = StorageQuotaEditorsPanelCssClass;

			this.quotaEditor = new ByteQuantifiedSizeEditor();
			this.quotaEditor.ID = "QEdit";
			this.storageQuotaEditorsPanel.Controls.Add(this.quotaEditor);
			this.quotaEditor.CssClass = QuotaEditorCssClass;
			this.quotaEditor.Text = global::Resources.ManageDirectoryStrings.QuotaValueGB;
			// This sets GB display mode and the 0–2047 GB range; the same settings are applied to
			// the warning editor.
			InitQuotaEditor(this.quotaEditor);

			this.issueWarningEditor = new ByteQuantifiedSizeEditor();
			this.issueWarningEditor.ID = "WarnQEdit";
			this.storageQuotaEditorsPanel.Controls.Add(this.issueWarningEditor);
			this.issueWarningEditor.CssClass = IssueWarningEditorCssClass;
			this.issueWarningEditor.Text = global::Resources.ManageDirectoryStrings.IssueWarningAtGb;
			InitQuotaEditor(this.issueWarningEditor);

			// The warning editor is checked against the quota editor with LessOrEqual. For
			// example, a quota of 50 GB with a warning of 45 GB passes, and a warning of 60 GB
			// fails. Because the validator lives in the editors panel, InitValidator places its
			// callout there too.
			this.quotaCompareValidator = new CompareValidator();
			this.quotaCompareValidator.ID = "WarnQEditCVal";
			this.storageQuotaEditorsPanel.Controls.Add(this.quotaCompareValidator);
			this.quotaCompareValidator.ControlToValidate = this.issueWarningEditor.ID;
			this.quotaCompareValidator.ControlToCompare = this.quotaEditor.ID;
			this.quotaCompareValidator.CompareOperator = CompareValidatorOperator.LessOrEqual;
			this.quotaCompareValidator.ErrorMessage = global::Resources.Strings.InvalidValue;
			InitValidator(this.quotaCompareValidator, global::Resources.ManageDirectoryStrings.ErrorValueMustBeLessQuota);

			WebPanel archiveInfoPanel = new WebPanel();
			storageQuotaLeftPanel.Controls.Add(archiveInfoPanel);
			archiveInfoPanel.CssClass = ArchiveInfoPanelCssClass;

			Table archiveInfoTable = new Table();
			archiveInfoPanel.Controls.Add(archiveInfoTable);

			TableRow statusRow = new TableRow();
			archiveInfoTable.Rows.Add(statusRow);

			TableCell statusNameCell = new TableCell();
			statusRow.Cells.Add(statusNameCell);
			statusNameCell.CssClass = PropertyNameCellCssClass;
			statusNameCell.Text = global::Resources.ManageDirectoryStrings.Status;

			TableCell statusValueCell = new TableCell();
			statusRow.Cells.Add(statusValueCell);

			this.statusValueLabel = new WebLabel();
			statusValueCell.Controls.Add(this.statusValueLabel);

			// The row is kept in a field so that ApplyExchangeVersionRestrictions can hide it.
			this.databaseRow = new TableRow();
			archiveInfoTable.Rows.Add(this.databaseRow);

			TableCell databaseNameCell = new TableCell();
			this.databaseRow.Cells.Add(databaseNameCell);
			databaseNameCell.CssClass = PropertyNameCellCssClass;
			databaseNameCell.Text = global::Resources.ManageDirectoryStrings.Database;

			TableCell databaseValueCell = new TableCell();
			this.databaseRow.Cells.Add(databaseValueCell);

			this.databaseValueLabel = new WebLabel();
			databaseValueCell.Controls.Add(this.databaseValueLabel);

			WebPanel storageQuotaRightPanel = new WebPanel();
			storageQuotaPanel.Controls.Add(storageQuotaRightPanel);
			storageQuotaRightPanel.CssClass = StorageQuotaRightPanelCssClass;

			WebPanel quotaUsagePanel = new WebPanel();
			storageQuotaRightPanel.Controls.Add(quotaUsagePanel);
			quotaUsagePanel.CssClass = "pane defaultPane " + QuotaUsagePanelCssClass;

			WebPanel quotaUsageTitlePanel = new WebPanel();
			quotaUsagePanel.Controls.Add(quotaUsageTitlePanel);
			quotaUsageTitlePanel.CssClass = "titlePanel";

			WebLabel quotaUsageTitle = new WebLabel();
			quotaUsageTitlePanel.Controls.Add(quotaUsageTitle);
			quotaUsageTitle.Text = global::Resources.ManageDirectoryStrings.QuotaUsage;

			this.quotaUsage = new SizeUsageControl();
			quotaUsagePanel.Controls.Add(quotaUsage);
			// The item count is hidden, so only the used size and the quotas are shown.
			this.quotaUsage.ItemsCountVisible = false;
			this.quotaUsage.CssClass = SizeUsageControlCssClass;
		}

		/// <summary>
		/// Builds the CSS class value.</summary>
		/// <param name="cssClassBuilder">StringBuilder for the CSS class value.</param>
		/// <exception cref="ArgumentNullException">
		/// If the <paramref name="cssClassBuilder"/> is null.
		/// </exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder) {
			// The argument is checked before the base call so that a null builder fails with a
			// named argument.
			if (cssClassBuilder == null) {
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			// The shared "exchangeDlg" class and this dialog's own class are appended after the
			// base classes.
			HtmlUtils.AddCssClass(cssClassBuilder, "exchangeDlg");
			HtmlUtils.AddCssClass(cssClassBuilder, ArchivingFeatureDialog.DefaultCssClass);
		}

		/// <summary>
		/// Change validation group for all validator web controls.
		/// </summary>
		protected override void UpdateValidationGroup() {
			// The editors and validators must share the dialog's current group, or they would not
			// be checked when it is submitted. EnsureChildControls guards against calls made
			// before the tree is built.
			base.UpdateValidationGroup();
			this.EnsureChildControls();
			this.archiveNameReqValidator.ValidationGroup = this.ValidationGroup;
			this.quotaEditor.ValidationGroup = this.ValidationGroup;
			this.issueWarningEditor.ValidationGroup = this.ValidationGroup;
			this.quotaCompareValidator.ValidationGroup = this.ValidationGroup;
		}

		#endregion //Overriden methods

		#region Public methods

		/// <summary>
		/// Implementation of the
		/// <see cref="MailboxFeaturePropertiesDialog.ApplyAccessControlRestrictions"/>
		/// method.
		/// </summary>
		/// <param name="allowedOperations">
		/// Hash set of the operations to which the current identity has access.
		/// </param>
		/// <returns>
		/// True if the current identity has access to at least one operation. False
		/// otherwise.
		/// </returns>
		public override bool ApplyAccessControlRestrictions(Collections.HashSet<Interop.Exchange.ADM_EXCHANGEOPS_ENUM> allowedOperations) {
			if (allowedOperations == null) {
				throw new ArgumentNullException("allowedOperations");
			}

			// The method returns true if at least one of the three set operations is allowed. Each
			// missing operation disables only its own editor, and nothing is re-enabled. For
			// example, a set holding only the archive-quota operation disables the name and
			// warning editors and returns true; an empty set disables all three and returns false.
			bool showControl = false;

			this.EnsureChildControls();

			// the user can view this tab but can not change anything
			if (!allowedOperations.Contains(Interop.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ARCHIVE_NAME)) {
				this.archiveNameTextBox.Enabled = false;
			} else {
				showControl = true;
			}
			if (!allowedOperations.Contains(Interop.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ARCHIVE_WARNING_QUOTA)) {
				this.issueWarningEditor.Enabled = false;
			} else {
				showControl = true;
			}
			if (!allowedOperations.Contains(Interop.Exchange.ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ARCHIVE_QUOTA)) {
				this.quotaEditor.Enabled = false;
			} else {
				showControl = true;
			}

			return showControl;
		}

		/// <summary>
		/// Load dialog data.
		/// </summary>
		/// <param name="feature">Mailbox feature</param>
		public override void LoadData(Interop.Exchange.IAdmExchangeMailboxFeature feature) {
			if (feature == null) {
				throw new ArgumentNullException("feature");
			}

			// The cast throws InvalidCastException for a feature that is not an archive feature.
			// Only the snapshot is taken here; the labels are filled later in OnPreRender.
			Interop.Exchange.IAdmExchangeMailboxArchiveFeature archiveFeature = ((Interop.Exchange.IAdmExchangeMailboxArchiveFeature)feature);
			this.controlStateData = new ControlStateData(archiveFeature);
		}

		/// <summary>
		/// Because the database information for archive feature is available only starting from
		/// MS Exchange 2010 version, we need to hide the database row and disable editors when an earlier version is used.
		/// </summary>
		public void ApplyExchangeVersionRestrictions(Interop.Exchange.ADM_EXCHANGE_VERSION version) {
			this.EnsureChildControls();
			// Only the 2007 version value triggers these changes. They only hide or disable, so
			// they combine with any access restrictions that are already applied.
			if (version == Interop.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007) {
				// unsupported feature
				this.databaseRow.Visible = false;
				this.quotaEditor.Enabled = false;
				this.issueWarningEditor.Enabled = false;
			}
		}

		#endregion //Public methods

		#region Private methods

		/// <summary>
		/// Initializes <see cref="ByteQuantifiedSizeEditor"/> control properties.
		/// </summary>
		/// <param name="editor">Editor control.</param>
		private static void InitQuotaEditor(ByteQuantifiedSizeEditor editor) {
			// For example, the range is set from 0 GB to 2047 GB, and the message is formatted
			// with those two numbers.
			editor.DisplayMode = ByteQuantifiedSizeEditorDisplayMode.GBytes;
			AdsiExchange.AdmByteQuantifiedSize minValue = new AdsiExchange.AdmByteQuantifiedSize();
			minValue.SetGBytes(QuotaMinValueGB);
			editor.MinValue = minValue;
			AdsiExchange.AdmByteQuantifiedSize maxValue = new AdsiExchange.AdmByteQuantifiedSize();
			maxValue.SetGBytes(QuotaMaxValueGB);
			editor.MaxValue = maxValue;
			editor.OutOfRangeValueMessage = string.Format(global::Resources.ManageDirectoryStrings.OutOfRangeMessageGB, QuotaMinValueGB, QuotaMaxValueGB);
		}

		/// <summary>
		/// Initializes <see cref="BaseValidator"/> control and create validator callout object.
		/// </summary>
		/// <param name="validator">A validator web control.</param>
		/// <param name="errorDescription">Validator tooltip message.</param>
		private static void InitValidator(BaseValidator validator, string errorDescription) {
			// Display None hides the inline text, leaving the callout to show the error.
			validator.PerformValidationOnlyOnSubmit = true;
			validator.Display = ValidatorDisplay.None;

			ValidatorCalloutExtender callout = new ValidatorCalloutExtender();
			// The ID gets an "Ex" suffix, for example "ANameReqValEx". The callout is added to the
			// validator's parent, so the validator must already be in the tree.
			callout.ID = validator.ID + "Ex";
			validator.Parent.Controls.Add(callout);
			callout.TargetControlID = validator.ID;
			callout.ErrorDescription = errorDescription;
		}

		#endregion //Private methods

		#region ControlStateData class

		/// <summary>
		/// Keeps control state data.
		/// </summary>
		[Serializable]
		private class ControlStateData {
			/// <summary>
			/// The fields hold only a string, an enum value and byte counts, so the class
			/// serializes into control state.
			/// </summary>
			private string databaseName;
			private Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM state;
			private long size;
			private long warningQuota;
			private long totalQuota;

			/// <summary>
			/// Initializes an instance of the
			/// <see cref="ControlStateData"/> class.
			/// </summary>
			/// <param name="archiveFeature">Mailbox archive feature object.</param>
			public ControlStateData(Interop.Exchange.IAdmExchangeMailboxArchiveFeature archiveFeature) {
				// The values are read once, when LoadData runs; later changes to the feature
				// object are not reflected.
				this.databaseName = archiveFeature.DatabaseName;
				this.state = archiveFeature.State;
				// A null size or quota is stored as 0 bytes by ConvertToInt64.
				this.size = ConvertToInt64(archiveFeature.Size);
				this.warningQuota = ConvertToInt64(archiveFeature.ArchiveWarningQuota);
				this.totalQuota = ConvertToInt64(archiveFeature.ArchiveQuota);
			}

			/// <summary>
			/// Gets database name.
			/// </summary>
			public string DatabaseName {
				get { return this.databaseName; }
			}

			/// <summary>
			/// Gets archive state value.
			/// </summary>
			public Interop.Exchange.ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM State {
				get { return this.state; }
			}

			/// <summary>
			/// Gets the size of mailbox archive.
			/// </summary>
			public Interop.Exchange.IAdmByteQuantifiedSize Size {
				get {
					// A new object is built on each read, from the stored byte count.
					return new AdsiExchange.AdmByteQuantifiedSize(this.size);
				}
			}

			/// <summary>
			/// Gets the warning quota value.
			/// </summary>
			public Interop.Exchange.IAdmByteQuantifiedSize WarningQuota {
				get {
					return new AdsiExchange.AdmByteQuantifiedSize(this.warningQuota);
				}
			}

			/// <summary>
			/// Gets the total quota value.
			/// </summary>
			public Interop.Exchange.IAdmByteQuantifiedSize TotalQuota {
				get {
					return new AdsiExchange.AdmByteQuantifiedSize(this.totalQuota);
				}
			}

			/// <summary>
			/// Convert byte-sized quantity to 64-bit value.
			/// </summary>
			/// <param name="quantifiedSize">Byte-sized quantity, may be null.</param>
			/// <returns>Total size in bytes, or 0 if no quantity is given.</returns>
			private static long ConvertToInt64(Interop.Exchange.IAdmByteQuantifiedSize quantifiedSize) {
				// A missing quantity yields 0, so an unset quota is shown as zero bytes; otherwise
				// TotalSize is converted to a long by AdsLargeInteger.ToInt64.
				if (quantifiedSize != null) {
					return Adsi.AdsLargeInteger.ToInt64(quantifiedSize.TotalSize);
				} else {
					return 0;
				}
			}
		}

		#endregion
	}
}
