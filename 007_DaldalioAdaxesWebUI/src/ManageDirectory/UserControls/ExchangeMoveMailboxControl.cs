/*
 * Builds a form for moving the mailboxes and archives of a list of target objects, with a mode
 * list, primary and archive database pickers, an options footer and OK/Cancel buttons, plus a
 * pending operation panel and a results viewer that start hidden. CreateForm runs in OnInit before
 * base.OnInit, so every field is set by the time the presenter from CreatePresenter reaches the
 * controls through the explicit _IExchangeMoveMailboxControl members. DisplayPendingOperationPanel
 * and DisplayOperationResults then switch which of the three areas is visible. The targets are
 * held as a private copy, set through SetTargetObject and read back through a read-only wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;

using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
using CustomValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator;
using HiddenField = Daldalio.Adaxes.Web.UI.Common.Controls.HiddenField;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using RadioButtonList = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButtonList;
using RequiredValidator = Daldalio.Adaxes.Web.UI.Common.Controls.RequiredValidator;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	/// <summary>
	/// The Exchange task control (~/ManageDirectory/UserControls/ExchangeMoveMailboxControl.ascx)
	/// that moves the mailboxes and archives of the target recipients to the chosen databases.
	/// Its form is built on the server before Init, so the presenter finds every control when it
	/// wires the buttons; the presenter decides what is shown and starts the move.
	/// </summary>
	public class ExchangeMoveMailboxControl : ViewUserControlBase,
		ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl
	{
		/// <summary>
		/// Applied to the form panel, which holds the table and the buttons but not the pending
		/// panel or the results viewer.
		/// </summary>
		private const string DefaultCssClass = "moveMailboxControl";

		/// <summary>
		/// Starts empty, so TargetObjects yields an empty collection before SetTargetObject is
		/// called.
		/// </summary>
		private List<DirectoryObjectInfo> targetObjects = new List<DirectoryObjectInfo>();

		/// <summary>
		/// These fields are assigned in CreateForm and stay null until OnInit has run, so the
		/// interface members and Display methods must not be used earlier.
		/// </summary>
		private Panel moveMailboxFormPanel;
		private TableRow moveModeRow;
		private RadioButtonList moveModeList;
		private CustomValidator denySelectArchiveOnlyValidator;
		private TableRow primaryDBRow;
		private MailboxStorageDatabaseTextBox primaryDBTextBox;
		private RequiredValidator primaryDBTextBoxRequiredValidator;
		private Label currentPrimaryDBLabel;
		private HiddenField currentPrimaryDBField;
		private TableRow archiveDBRow;
		private MailboxStorageDatabaseTextBox archiveDBTextBox;
		private RequiredValidator archiveDBTextBoxRequiredValidator;
		private Label currentArchiveDBLabel;
		private HiddenField currentArchiveDBField;
		private TableRow footerRow;
		private HyperLink optionsLink;
		private Panel badItemLimitPanel;
		private HiddenField badItemLimitField;
		private Panel largeItemLimitPanel;
		private HiddenField largeItemLimitField;
		private Label userCountLabel;
		private Button okButton;
		private Button cancelButton;
		private PendingOperationPanel pendingOperationPanel;
		private OperationInfoViewer operationResultsViewer;

		#region IExchangeMoveMailboxControl

		public MoveMailboxParametersElement ConfigurationParameters { get; set; }

		public string Confirmation { get; set; }

		#endregion

		#region IMultipleDirectoryObjectControl

		/// <summary>
		/// The id is stored by the pending operation panel itself, not by this control.
		/// </summary>
		public int PendingOperationId
		{
			get { return pendingOperationPanel.PendingOperationId; }
			set { pendingOperationPanel.PendingOperationId = value; }
		}

		public ReadOnlyCollection<DirectoryObjectInfo> TargetObjects
		{
			// Wraps whichever list is current; after SetTargetObject swaps the list, an earlier
			// wrapper still shows the old one.
			get { return targetObjects.AsReadOnly(); }
		}

		public void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			// UnionWith skips names already in the set, so several controls can add to one shared
			// set without duplicates.
			requiredProperties.UnionWith(ExchangeMoveMailboxControlPresenter.GetRequiredProperties());
		}

		public void DisplayPendingOperationPanel(string operationStatusText)
		{
			// Of the three areas, only the pending panel is left visible, with the given status
			// text.
			moveMailboxFormPanel.Visible = false;
			pendingOperationPanel.Visible = true;
			pendingOperationPanel.PendingOperationStatusText = operationStatusText;
			operationResultsViewer.Visible = false;
		}

		public void DisplayOperationResults(IList<OperationInfo> operations)
		{
			// Null is rejected before any visibility changes. An empty list still shows the
			// viewer, bound to no items.
			if (operations == null)
			{
				throw new ArgumentNullException("operations");
			}

			moveMailboxFormPanel.Visible = false;
			pendingOperationPanel.Visible = false;
			operationResultsViewer.Visible = true;
			operationResultsViewer.DataSource = operations;
			operationResultsViewer.DataBind();
		}

		public void SetTargetObject(IList<DirectoryObjectInfo> value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// A copy is taken, so later changes to the caller's list do not reach this control.
			targetObjects = new List<DirectoryObjectInfo>(value);
		}

		#endregion

		#region _IExchangeMoveMailboxControl

		/// <summary>
		/// Each member returns the field as an interface, letting the presenter work with the
		/// controls without knowing their concrete types.
		/// </summary>
		IPanel ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.MoveMailboxFormPanel { get { return moveMailboxFormPanel; } }
		ITableRow ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.MoveModeRow { get { return moveModeRow; } }
		IRadioButtonList ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.MoveModeList { get { return moveModeList; } }
		IBaseValidator ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.DenySelectArchiveOnlyValidator { get { return denySelectArchiveOnlyValidator; } }
		ITableRow ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.PrimaryDBRow { get { return primaryDBRow; } }
		ISelectObjectTextBox ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.PrimaryDBTextBox { get { return primaryDBTextBox; } }
		IRequiredValidator ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.PrimaryDBTextBoxRequiredValidator { get { return primaryDBTextBoxRequiredValidator; } }
		ILabel ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.CurrentPrimaryDBLabel { get { return currentPrimaryDBLabel; } }

		/// <summary>
		/// The current database name is kept in a hidden field, so it is stored in the page rather
		/// than in this object, which is rebuilt on each request.
		/// </summary>
		string ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.CurrentPrimaryDBDN
		{
			get { return currentPrimaryDBField.Value; }
			set { currentPrimaryDBField.Value = value; }
		}

		ITableRow ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.ArchiveDBRow { get { return archiveDBRow; } }
		ISelectObjectTextBox ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.ArchiveDBTextBox { get { return archiveDBTextBox; } }
		IRequiredValidator ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.ArchiveDbTextBoxRequiredValidator { get { return archiveDBTextBoxRequiredValidator; } }
		ILabel ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.CurrentArchiveDBLabel { get { return currentArchiveDBLabel; } }

		string ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.CurrentArchiveDBDN
		{
			get { return currentArchiveDBField.Value; }
			set { currentArchiveDBField.Value = value; }
		}

		ITableRow ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.FooterRow { get { return footerRow; } }
		IHyperLink ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.OptionsLink { get { return optionsLink; } }
		IHiddenField ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.BadItemLimitField { get { return badItemLimitField; } }

		/// <summary>
		/// This toggles the panel around the field rather than the field itself; a child of an
		/// invisible control is not rendered either.
		/// </summary>
		bool ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.BadItemLimitPanelVisible
		{
			get { return badItemLimitPanel.Visible; }
			set { badItemLimitPanel.Visible = value; }
		}

		IHiddenField ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.LargeItemLimitField { get { return largeItemLimitField; } }

		bool ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.LargeItemLimitPanelVisible
		{
			get { return largeItemLimitPanel.Visible; }
			set { largeItemLimitPanel.Visible = value; }
		}

		ILabel ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.UserCountLabel { get { return userCountLabel; } }
		IButton ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.OkButton { get { return okButton; } }
		IButton ExchangeMoveMailboxControlPresenter._IExchangeMoveMailboxControl.CancelButton { get { return cancelButton; } }

		#endregion

		/// <summary>
		/// The base class calls this and hands this control to the presenter as its view.
		/// </summary>
		protected override IPresenter CreatePresenter()
		{
			return new ExchangeMoveMailboxControlPresenter(this);
		}

		protected override void OnInit(EventArgs e)
		{
			// The form exists before the presenter's InitView runs on Init and wires the buttons.
			CreateForm();
			base.OnInit(e);
		}

		/// <summary>
		/// Each control that a validator targets gets an ID, because ControlToValidate is resolved
		/// by ID within the same naming container.
		/// </summary>
		private void CreateForm()
		{
			moveMailboxFormPanel = new Panel();
			moveMailboxFormPanel.ID = "FormPnl";
			moveMailboxFormPanel.CssClass = DefaultCssClass;
			Controls.Add(moveMailboxFormPanel);

			Table table = new Table();
			moveMailboxFormPanel.Controls.Add(table);

			// What to move: both, the primary mailbox only or the archive only (MoveMailboxMode
			// values, as the presenter reads and sets them).
			moveModeList = new RadioButtonList();
			// Item values are the enum numbers as invariant text, so a selected item's Value
			// parses back to its MoveMailboxMode whatever the user's culture.
			moveModeList.ID = "ModeList";
			moveModeList.Items.Add(new ListItem(global::Resources.ManageDirectoryStrings.MovePrimaryAndArchive,
				((int)MoveMailboxMode.PrimaryAndArchive).ToString(CultureInfo.InvariantCulture)));
			moveModeList.Items.Add(new ListItem(global::Resources.ManageDirectoryStrings.MovePrimaryOnly,
				((int)MoveMailboxMode.PrimaryOnly).ToString(CultureInfo.InvariantCulture)));
			moveModeList.Items.Add(new ListItem(global::Resources.ManageDirectoryStrings.MoveArchiveOnly,
				((int)MoveMailboxMode.ArchiveOnly).ToString(CultureInfo.InvariantCulture)));
			// The first item, PrimaryAndArchive, is selected when the form is built.
			moveModeList.SelectedIndex = 0;

			denySelectArchiveOnlyValidator = new CustomValidator();
			denySelectArchiveOnlyValidator.ID = "DenyArchOnlyVal";
			// With ControlToValidate set, ServerValidate receives the list's selected value in
			// args.Value.
			denySelectArchiveOnlyValidator.ControlToValidate = moveModeList.ID;
			denySelectArchiveOnlyValidator.ErrorMessage = Daldalio.Adaxes.Web.Resources.Strings.ErrorConfiguredArchiveOnlyMailboxesNotSupportArchive;
			denySelectArchiveOnlyValidator.ServerValidate += DenySelectArchiveOnlyValidator_ServerValidate;

			// A null title leaves the first cell of the row empty.
			moveModeRow = AddRow(table, null, moveModeList, denySelectArchiveOnlyValidator);

			primaryDBTextBox = new MailboxStorageDatabaseTextBox();
			primaryDBTextBox.ID = "PrimaryDB";
			primaryDBTextBox.DialogTitle = global::Resources.ManageDirectoryStrings.MailboxDatabase;
			primaryDBTextBoxRequiredValidator = new RequiredValidator();
			primaryDBTextBoxRequiredValidator.ID = "PrimaryDBVal";
			primaryDBTextBoxRequiredValidator.ControlToValidate = primaryDBTextBox.ID;
			// The label has no ID, since no validator or script refers to it by one.
			currentPrimaryDBLabel = new Label();
			currentPrimaryDBField = new HiddenField();
			currentPrimaryDBField.ID = "CurPrimaryDB";
			// The picker, its required validator, the current-database label and the hidden field
			// all share the value cell of one row.
			primaryDBRow = AddRow(table, global::Resources.ManageDirectoryStrings.MailboxDatabase, primaryDBTextBox,
				primaryDBTextBoxRequiredValidator, currentPrimaryDBLabel, currentPrimaryDBField);

			archiveDBTextBox = new MailboxStorageDatabaseTextBox();
			archiveDBTextBox.ID = "ArchiveDB";
			archiveDBTextBox.DialogTitle = global::Resources.ManageDirectoryStrings.ArchiveDatabase;
			archiveDBTextBoxRequiredValidator = new RequiredValidator();
			archiveDBTextBoxRequiredValidator.ID = "ArchiveDBVal";
			archiveDBTextBoxRequiredValidator.ControlToValidate = archiveDBTextBox.ID;
			currentArchiveDBLabel = new Label();
			currentArchiveDBField = new HiddenField();
			currentArchiveDBField.ID = "CurArchiveDB";
			archiveDBRow = AddRow(table, global::Resources.ManageDirectoryStrings.ArchiveDatabase, archiveDBTextBox,
				archiveDBTextBoxRequiredValidator, currentArchiveDBLabel, currentArchiveDBField);

			// The options: the bad and large item limits, kept in hidden fields (zero unless the
			// configuration sets them).
			optionsLink = new HyperLink();
			// With this URL, a click does not navigate away from the page.
			optionsLink.ID = "OptLnk";
			optionsLink.NavigateUrl = "javascript:{}";
			optionsLink.Text = global::Resources.ManageDirectoryStrings.MoveMailboxOptions;

			badItemLimitPanel = new Panel();
			badItemLimitField = new HiddenField();
			badItemLimitField.ID = "BadItemLimit";
			badItemLimitField.Value = "0";
			badItemLimitPanel.Controls.Add(badItemLimitField);

			largeItemLimitPanel = new Panel();
			largeItemLimitField = new HiddenField();
			largeItemLimitField.ID = "LargeItemLimit";
			largeItemLimitField.Value = "0";
			largeItemLimitPanel.Controls.Add(largeItemLimitField);

			userCountLabel = new Label();
			// The two limit panels sit in the footer row, so the presenter can show or hide each
			// limit on its own.
			footerRow = AddRow(table, null, optionsLink, badItemLimitPanel, largeItemLimitPanel, userCountLabel);

			// The buttons sit outside the table, in their own panel inside the form panel.
			Panel buttonsPanel = new Panel();
			moveMailboxFormPanel.Controls.Add(buttonsPanel);

			okButton = new Button();
			okButton.ID = "OkBtn";
			okButton.Text = global::Resources.Strings.Ok;
			buttonsPanel.Controls.Add(okButton);

			cancelButton = new Button();
			cancelButton.ID = "CancelBtn";
			cancelButton.Text = global::Resources.Strings.Cancel;
			// Cancel posts back without running the validators, so it works even when the database
			// boxes are empty.
			cancelButton.CausesValidation = false;
			buttonsPanel.Controls.Add(cancelButton);

			pendingOperationPanel = new PendingOperationPanel();
			pendingOperationPanel.ID = "POPanel";
			pendingOperationPanel.Visible = false;
			// It is added to this control rather than to the form panel, so hiding the form does
			// not hide it.
			Controls.Add(pendingOperationPanel);

			operationResultsViewer = new OperationInfoViewer();
			operationResultsViewer.ID = "ResultViewer";
			operationResultsViewer.Visible = false;
			// Like the pending panel, the viewer is hidden until DisplayOperationResults shows it.
			Controls.Add(operationResultsViewer);
		}

		/// <summary>
		/// The check fails only when the selected value is the ArchiveOnly number; the other two
		/// modes pass.
		/// </summary>
		private void DenySelectArchiveOnlyValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			// Enabled by the presenter only where the recipient has no archive while the archive
			// alone is configured to move.
			args.IsValid = args.Value != ((int)MoveMailboxMode.ArchiveOnly).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Adds a row with a title cell (empty when no title) and a cell holding the controls.
		/// </summary>
		private static TableRow AddRow(Table table, string title, params System.Web.UI.Control[] controls)
		{
			// The row is added to the table first. The title cell is always created, so every row
			// has two cells and the value cells line up.
			TableRow row = new TableRow();
			table.Rows.Add(row);

			TableCell titleCell = new TableCell();
			row.Cells.Add(titleCell);
			if (!string.IsNullOrEmpty(title))
			{
				// The title is HTML-encoded because a cell's Text is written out as markup.
				titleCell.Text = System.Web.HttpUtility.HtmlEncode(title);
			}

			TableCell valueCell = new TableCell();
			row.Cells.Add(valueCell);
			// Controls are added in the order they were passed, which is their order on the page;
			// passing none leaves the value cell empty.
			foreach (System.Web.UI.Control control in controls)
			{
				valueCell.Controls.Add(control);
			}

			return row;
		}
	}
}
