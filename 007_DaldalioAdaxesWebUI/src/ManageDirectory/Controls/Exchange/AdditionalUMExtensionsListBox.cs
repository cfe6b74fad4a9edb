/*
 * Shows a list of unified messaging dial plans, each paired with an extension number, and builds a
 * dialog for adding or editing one entry; the browser-side behaviour comes from the referenced
 * client script component. The constructor sets up two columns: the base item-name column for the
 * dial plan and an added extension-number column. CreateChildControls builds the dialog with a
 * dial plan picker, an extension number text box, a help label and their validators. All of these
 * share one validation group with the dialog, so they are checked apart from any other validators
 * on the page. RecipientPath forwards a path to the picker and creates the child controls first if
 * they do not exist yet.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Utils;
using WebLabel = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using WebPanel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using WebTextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using ComCollections = System.Collections;
using Collections = System.Collections.Generic;
using Size = System.Web.UI.WebControls.Unit;
using WebUnit = System.Web.UI.WebControls.Unit;
using UnitType = System.Web.UI.WebControls.UnitType;
using ValidatorDisplay = System.Web.UI.WebControls.ValidatorDisplay;
using Control = System.Web.UI.Control;
using AdsPath = Daldalio.Adaxes.Adsi.AdsPath;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange {

	/// <summary>
	/// Allows to add an entry containing UM dial plan path and an extension number.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.AdditionalUMExtensionsListBox")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/AdditionalUMExtensionsListBox.js")]
	public class AdditionalUMExtensionsListBox : SelectObjectListBoxBase {

		/// <summary>
		/// The dialog and every validator added below use this group, so submitting the dialog
		/// checks only the dial plan and extension fields.
		/// </summary>
		private const string addUMExtDlgValidationGroup = "addExtDlgValidationGroup";

		private const string defaultCssClass = "additionalUMExtensionsListBox";
		private const string additionalUMExtensionDialogCssClass = "additionalUMExtensionDlg";
		private const string editorPanelCssClass = "additionalUMExtensionsListBox-editorPanel";
		private const string helpLabelCssClass = "additionalUMExtensionsListBox-helpLabel";
		private const string selectDialPlanTextBoxCssClass = "selectDialPlanTextBox";
		private const string extensionNumberTextBoxCssClass = "extensionNumberTextBox";
		private const string extNumberRegExpValidatorCssClass = "extNumberRegExpValidator";

		/// <summary>
		/// These child controls are created in CreateChildControls and stay null until it runs,
		/// which is why RecipientPath calls EnsureChildControls before using the picker.
		/// </summary>
		private SelectObjectTextBox selectDialPlanTextBox;
		private Dialog additionalUMExtensionDialog;
		private TextBox extensionNumberTextBox;
		private RequiredValidator dialPlanRequiredValidator;
		private RequiredValidator extNumberRequiredValidator;
		private RegExpValidator extNumberRegExpValidator;

		public AdditionalUMExtensionsListBox() {
			this.ItemNameColumnTitle = global::Resources.ManageDirectoryStrings.UMDialPlanTitle;
			// Columns[0] is the item-name column inherited from the base list box; with weight 2
			// against the extension column's weight 1, the dial plan column gets the larger share
			// of the width.
			this.Columns[0].ColumnWidthWeight = 2;

			// This is the second column, keyed "extensionNumber", with width weight 1.
			ListBoxColumn extensionNumberColumn = new ListBoxColumn("extensionNumber",
				global::Resources.ManageDirectoryStrings.ExtensionNumberTitle, 1);
			this.Columns.Add(extensionNumberColumn);
			this.EditButtonVisible = true;
			this.ShowHeader = true;
		}

		protected override void CreateChildControls() {
			base.CreateChildControls();

			// The dialog is a child of this control and has a fixed ID, so the IDs of the controls
			// placed inside it stay predictable for the client script.
			this.additionalUMExtensionDialog = new Dialog();
			this.additionalUMExtensionDialog.ID = "AdditionalUMExtensionDlg";
			this.Controls.Add(this.additionalUMExtensionDialog);
			this.additionalUMExtensionDialog.DialogWidth = 450;
			this.additionalUMExtensionDialog.Title = global::Resources.ManageDirectoryStrings.AddUMExtension;
			this.additionalUMExtensionDialog.CssClass = "exchangeDlg " + additionalUMExtensionDialogCssClass;
			this.additionalUMExtensionDialog.ValidationGroup = addUMExtDlgValidationGroup;

			// This picker browses dial plans through a DialPlanListBox, and its selection becomes
			// the entry's dial plan.
			this.selectDialPlanTextBox = new SelectObjectTextBox(typeof(DialPlanListBox));
			this.selectDialPlanTextBox.ID = "SelectDialPlanTB";
			WebPanel editor = CreateEditorPanel(global::Resources.ManageDirectoryStrings.UMDialPlan,
				this.selectDialPlanTextBox);
			this.additionalUMExtensionDialog.ContentPanel.Controls.Add(editor);

			this.selectDialPlanTextBox.DialogTitle = global::Resources.ManageDirectoryStrings.SelectDialPlan;
			this.selectDialPlanTextBox.CssClass = string.Format("exchangeDlg {0}", selectDialPlanTextBoxCssClass);
			this.selectDialPlanTextBox.DialogWidth = 500;

			// The picker's ID must already be set at this point, because AddRequireValidator
			// builds the validator and callout IDs from it, for example "SelectDialPlanTBReqVal"
			// and "SelectDialPlanTBReqVal_Ex".
			this.dialPlanRequiredValidator = new RequiredValidator();
			this.AddRequireValidator(dialPlanRequiredValidator, this.selectDialPlanTextBox, global::Resources.ManageDirectoryStrings.UnspecifiedParameter,
				global::Resources.ManageDirectoryStrings.UmDialPlanNotSpecified);

			this.extensionNumberTextBox = new TextBox();
			this.extensionNumberTextBox.ID = "ExtensionNumberTB";
			this.extensionNumberTextBox.CssClass = string.Format("textBox {0}", extensionNumberTextBoxCssClass);
			WebPanel editor2 = CreateEditorPanel(global::Resources.ManageDirectoryStrings.ExtensionNumber, this.extensionNumberTextBox);
			this.additionalUMExtensionDialog.ContentPanel.Controls.Add(editor2);
			editor2.CssClass = editorPanelCssClass;

			// This label only displays the uniqueness rule; no server-side code here checks that
			// extension numbers are unique.
			Label label = new Label();
			this.additionalUMExtensionDialog.ContentPanel.Controls.Add(label);
			label.Text = global::Resources.ManageDirectoryStrings.ExtensionNumberMustBeUnique;
			label.CssClass = helpLabelCssClass;

			this.extNumberRequiredValidator = new RequiredValidator();
			this.AddRequireValidator(extNumberRequiredValidator, this.extensionNumberTextBox, global::Resources.ManageDirectoryStrings.EmptyValue,
				global::Resources.ManageDirectoryStrings.RequiredFieldMessage);

			// The regular-expression validator is built like the required one but is then set to
			// Enabled = false, so as configured here it takes no part in validation.
			this.extNumberRegExpValidator = new RegExpValidator();
			this.AddExtNumberRegExpValidator(extNumberRegExpValidator, this.extensionNumberTextBox);
			this.extNumberRegExpValidator.Enabled = false;
			this.extNumberRegExpValidator.CssClass = extNumberRegExpValidatorCssClass;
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
			// The base classes are added first, and this control's own class is appended after
			// them.
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#region Methods

		/// <summary>
		/// Sets the recipient path to the child control (select dial plan text box).
		/// </summary>
		public AdsPath RecipientPath {
			set {
				// This ensures the picker exists even when the path is set before the control tree
				// is built; the property has a setter only.
				this.EnsureChildControls();
				this.selectDialPlanTextBox.RecipientPath = value;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Create panel containing editor and a label.
		/// </summary>
		/// <param name="title">Label text.</param>
		/// <param name="editor">Editor web control.</param>
		/// <returns>Editor control.</returns>
		private static WebPanel CreateEditorPanel(string title, Control editor) {
			// The label gets its own inner panel, and the editor is added after it to the outer
			// panel, so each field is a label block followed by its editor.
			WebPanel panel = new WebPanel();
			WebPanel panelLabel = new WebPanel();
			panel.Controls.Add(panelLabel);
			Label label = new Label();
			panelLabel.Controls.Add(label);
			label.Text = title;
			panel.Controls.Add(editor);
			return panel;

		}

		/// <summary>
		/// Assigns parameters to given <app>RequiredValidator</app>.
		/// </summary>
		/// <param name="validator">Required validator.</param>
		/// <param name="controlToValidate">A web control which Value property should be checked.</param>
		/// <param name="errorMessage">Validator error message.</param>
		/// <param name="errorDescription">Tooltip message.</param>
		private void AddRequireValidator(RequiredValidator validator, Control controlToValidate,
			string errorMessage, string errorDescription) {
			// The validator's ID is derived from the target's ID, so the target must have its ID
			// before this call; Display None hides the inline message, which the callout shows
			// instead.
			validator.ID = controlToValidate.ID + "ReqVal";
			validator.ControlToValidate = controlToValidate.ID;
			validator.Display = ValidatorDisplay.None;
			validator.SetFocusOnError = true;
			validator.ErrorMessage = errorMessage;
			// The validator goes into the dialog's content panel, next to the field it checks.
			this.additionalUMExtensionDialog.ContentPanel.Controls.Add(validator);
			validator.ValidationGroup = addUMExtDlgValidationGroup;

			// The callout finds its validator through TargetControlID, so it depends on the
			// validator ID set above; its width is fixed at 250 pixels.
			ValidatorCalloutExtender callout = new ValidatorCalloutExtender();
			callout.ID = validator.ID + "_Ex";
			callout.TargetControlID = validator.ID;
			callout.Width = new Size(250, UnitType.Pixel);
			callout.ErrorDescription = errorDescription;
			this.additionalUMExtensionDialog.ContentPanel.Controls.Add(callout);
		}

		/// <summary>
		/// Assigns parameters to given <app>RegExpValidator</app> for validating
		/// the extension number.
		/// </summary>
		/// <param name="validator">Regular expression validator.</param>
		/// <param name="controlToValidate">A web control which Value property should be checked.</param>
		private void AddExtNumberRegExpValidator(RegExpValidator validator, Control controlToValidate) {
			// Produces IDs such as "ExtensionNumberTBRegExpVal" and
			// "ExtensionNumberTBRegExpVal_Ex", so these cannot clash with the required validator's
			// "ReqVal" IDs on the same text box.
			validator.ID = controlToValidate.ID + "RegExpVal";
			validator.ControlToValidate = controlToValidate.ID;
			validator.Display = ValidatorDisplay.None;
			validator.SetFocusOnError = true;
			validator.ErrorMessage = global::Resources.ManageDirectoryStrings.InvalidExtensionNumberMessage;
			validator.ValidationGroup = addUMExtDlgValidationGroup;
			additionalUMExtensionDialog.ContentPanel.Controls.Add(validator);

			// This callout has an empty ErrorDescription, unlike the required-validator callouts,
			// which carry a separate description text.
			ValidatorCalloutExtender callout = new ValidatorCalloutExtender();
			callout.ID = validator.ID + "_Ex";
			callout.TargetControlID = validator.ID;
			callout.ErrorDescription = string.Empty;
			callout.Width = new WebUnit(250, UnitType.Pixel);
			additionalUMExtensionDialog.ContentPanel.Controls.Add(callout);
		}

		#endregion


	}

}
