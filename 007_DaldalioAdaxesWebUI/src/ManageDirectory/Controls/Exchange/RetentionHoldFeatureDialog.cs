/*
 * Dialog for a mailbox retention hold's start and end dates, where each row pairs a checkbox with
 * a date-and-time picker. PopulateContentPanel builds the caption, the two-row date table, and a
 * comparison validator whose error appears through a callout extender instead of inline text.
 * UpdateValidationGroup puts that validator in the dialog's validation group.
 * ApplyAccessControlRestrictions disables each checkbox-and-picker pair whose set operation is not
 * allowed and reports whether either pair remains usable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using IAdmExchangeMailboxFeature = Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmExchangeMailboxFeature;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using CompareValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CompareValidator;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = System.Web.UI.WebControls.Table;
using TableRow = System.Web.UI.WebControls.TableRow;
using TableCell = System.Web.UI.WebControls.TableCell;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/RetentionHoldFeatureDialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.RetentionHoldFeatureDialog")]
	public class RetentionHoldFeatureDialog: MailboxFeaturePropertiesDialog
	{
		private const string defaultCssClass = "retentionHoldFeatureDlg";
		private const string dateTimeTableCssClass = "retentionHoldFeatureDlg-dateTimeTable";
		private const string dateTimeTableTitleCellCssClass = "retentionHoldFeatureDlg-dateTimeTableTitleCell";
		private const string startDateCheckBoxCssClass = "retentionHoldFeatureDlg-startDateCB";
		private const string endDateCheckBoxCssClass = "retentionHoldFeatureDlg-endDateCB";
		private const string startDateEditorCssClass = "retentionHoldFeatureDlg-startDateEditor";
		private const string endDateEditorCssClass = "retentionHoldFeatureDlg-endDateEditor";
		private const string dateTimeValidatorCssClass = "retentionHoldFeatureDlg-dateTimeValidator";

		private CheckBox startDateCheckBox;
		private CheckBox endDateCheckBox;
		private DateTimePicker startDateTimePicker;
		private DateTimePicker endDateTimePicker;
		private CompareValidator dateTimeValidator;

		#region Controls
		/// <summary>
		/// Fixed width of 410 px; the content itself is built later in PopulateContentPanel.
		/// </summary>
		public RetentionHoldFeatureDialog()
			: base()
		{
			DialogWidth = 410;	// px
		}

		/// <summary>
		/// The base population runs first, so the caption and date table follow the base content in
		/// ContentPanel.
		/// </summary>
		protected override void PopulateContentPanel()
		{
			base.PopulateContentPanel();

			Panel captionPanel = new Panel();
			ContentPanel.Controls.Add(captionPanel);

			// Create description label
			Label captionLabel = new Label();
			captionPanel.Controls.Add(captionLabel);
			captionLabel.Text = global::Resources.ManageDirectoryStrings.RetentionHoldDialogCaption;

			Panel dateTimeTablePanel = new Panel();
			ContentPanel.Controls.Add(dateTimeTablePanel);
			dateTimeTablePanel.CssClass = "shiftedPanel";

			Table dateTimeTable = new Table();
			dateTimeTablePanel.Controls.Add(dateTimeTable);
			dateTimeTable.CssClass = dateTimeTableCssClass;

			TableRow startDateRow = new TableRow();
			dateTimeTable.Rows.Add(startDateRow);

			TableCell startDateTitleCell = new TableCell();
			startDateRow.Cells.Add(startDateTitleCell);
			startDateTitleCell.CssClass = dateTimeTableTitleCellCssClass;

			// The checkboxes and pickers get fixed IDs; the validator below refers to the two
			// pickers by these IDs.
			startDateCheckBox = new CheckBox();
			startDateCheckBox.ID = "StartDateCB";
			startDateTitleCell.Controls.Add(startDateCheckBox);
			startDateCheckBox.Text = global::Resources.ManageDirectoryStrings.StartDateTitle;
			startDateCheckBox.CssClass = "checkbox " + startDateCheckBoxCssClass;

			TableCell startDateCell = new TableCell();
			startDateRow.Cells.Add(startDateCell);

			startDateTimePicker = new DateTimePicker();
			startDateTimePicker.ID = "StartDateEditor";
			startDateCell.Controls.Add(startDateTimePicker);
			// Both pickers show a time editor as well, so the comparison below covers the time of
			// day and not just the date.
			startDateTimePicker.IsTimeEditorVisible = true;
			startDateTimePicker.CssClass = startDateEditorCssClass;

			TableRow endDateRow = new TableRow();
			dateTimeTable.Rows.Add(endDateRow);

			TableCell endDateTitleCell = new TableCell();
			endDateRow.Cells.Add(endDateTitleCell);
			endDateTitleCell.CssClass = dateTimeTableTitleCellCssClass;

			endDateCheckBox = new CheckBox();
			endDateCheckBox.ID = "EndDateCB";
			endDateTitleCell.Controls.Add(endDateCheckBox);
			endDateCheckBox.Text = global::Resources.ManageDirectoryStrings.EndDateTitle;
			endDateCheckBox.CssClass = "checkbox " + endDateCheckBoxCssClass;

			TableCell endDateCell = new TableCell();
			endDateRow.Cells.Add(endDateCell);

			endDateTimePicker = new DateTimePicker();
			endDateTimePicker.ID = "EndDateEditor";
			endDateCell.Controls.Add(endDateTimePicker);
			endDateTimePicker.IsTimeEditorVisible = true;
			endDateTimePicker.CssClass = endDateEditorCssClass;

			// The validator ID is derived from the end picker: "EndDateEditor" + "Val" gives
			// "EndDateEditorVal".
			dateTimeValidator = new CompareValidator();
			dateTimeValidator.ID = endDateTimePicker.ID + "Val";
			// Validates the start picker against the end picker with the Less operator, so the
			// check requires the start value to be less than the end value; equal values do not
			// pass.
			dateTimeValidator.ControlToValidate = startDateTimePicker.ID;
			dateTimeValidator.ControlToCompare = endDateTimePicker.ID;
			dateTimeValidator.CompareOperator = CompareValidatorOperator.Less;
			// Display None keeps the validator from rendering its message inline; the callout
			// extender below carries the StartDateMustBeBeforeEndDate description instead.
			dateTimeValidator.Display = ValidatorDisplay.None;
			dateTimeValidator.SetFocusOnError = false;
			dateTimeValidator.ErrorMessage = global::Resources.Strings.InvalidValue;
			dateTimeValidator.CssClass = dateTimeValidatorCssClass;
			ContentPanel.Controls.Add(dateTimeValidator);

			// Targets the validator by its ID, which gives the extender the ID
			// "EndDateEditorVal_Ex"; its width is fixed at 250 px.
			ValidatorCalloutExtender calloutExtender = new ValidatorCalloutExtender();
			calloutExtender.ID = dateTimeValidator.ID + "_Ex";
			calloutExtender.TargetControlID = dateTimeValidator.ID;
			calloutExtender.ErrorDescription = global::Resources.ManageDirectoryStrings.StartDateMustBeBeforeEndDate;
			calloutExtender.Width = new Unit(250, UnitType.Pixel);
			ContentPanel.Controls.Add(calloutExtender);
		}
		#endregion

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, "exchangeDlg");
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		/// <summary>
		/// dateTimeValidator must exist before its group is assigned, so child controls are ensured
		/// first. The base update runs before ValidationGroup is copied onto the validator.
		/// </summary>
		protected override void UpdateValidationGroup()
		{
			EnsureChildControls();

			base.UpdateValidationGroup();
			dateTimeValidator.ValidationGroup = ValidationGroup;
		}

		public override bool ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			if (allowedOperations == null)
			{
				throw new ArgumentNullException("allowedOperations");
			}

			// Starts false and becomes true if either date operation is allowed. Example: a set
			// holding only the end-date operation disables the start checkbox and picker, leaves
			// the end pair enabled, and returns true. An empty set disables both pairs and returns
			// false.
			bool isAccessable = false;
            // The checkboxes and pickers are created with the child controls, so these are ensured
            // before their Enabled flags are changed.
            EnsureChildControls();

            if (!allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_STARTDATE))
            {
                startDateCheckBox.Enabled = false;
                startDateTimePicker.Enabled = false;
            }
            else
            {
                isAccessable = true;
            }

			if (!allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_ENDDATE))
            {
                endDateCheckBox.Enabled = false;
                endDateTimePicker.Enabled = false;
            }
            else
            {
                isAccessable = true;
            }

			return isAccessable;
		}

        public override void LoadData(IAdmExchangeMailboxFeature feature)
        {
        }
	}
}
