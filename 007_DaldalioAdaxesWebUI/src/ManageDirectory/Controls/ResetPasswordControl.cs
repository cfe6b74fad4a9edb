using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Utils;
using Sf = Daldalio.Adaxes.Web.Common.Controls;
using SfRes = Resources.ManageDirectoryStrings;
using SfRes2 = Resources.Strings;
using SfRes3 = Resources.AccountOptionsStrings;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{

	/// <summary>
	/// Reset user passwords.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ResetPasswordControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ResetPasswordControl")]
	[RequiredScript(typeof(BalloonExtender))]
	public class ResetPasswordControl: PasswordManagementControl,
			ResetPasswordControlPresenter._IResetPasswordControl
	{
		private const string DefaultCssClass =
			"resetPwdCtrl";

		private const string ControlsPanelCssClass =
			DefaultCssClass + "-controlsPnl";

		private const string SingleObjectModeCssClass =
			DefaultCssClass + "-singleObjMode";

		private const string MultipleObjectModeCssClass =
			DefaultCssClass + "-multipleObjMode";

		private const string PasswordEditorTableCssClass =
			DefaultCssClass + "-pwdTbl";

		private const string PasswordEditorTableLabelsCellCssClass =
			PasswordEditorTableCssClass + "-labelsCell";

		private const string PasswordEditorTablePasswordLabelCssClass =
			PasswordEditorTableCssClass + "-pwdLbl";

		private const string PasswordEditorTableConfirmationLabelCssClass =
			PasswordEditorTableCssClass + "-confirmLbl";

		private const string PasswordEditorTablePasswordEditorCellCssClass =
			PasswordEditorTableCssClass + "-pwdEditorCell";

		private const string PasswordEditorsPanelCssClass =
			DefaultCssClass + "-pwdEditorsPnl";

		private const string PasswordEditorsPanelBothItemsCssClass =
			PasswordEditorsPanelCssClass + "-bothItems";

		private const string ExactPasswordPanelCssClass =
			DefaultCssClass + "-exactPwdPnl";

		private const string ExactPasswordRadioButtonCssClass =
			DefaultCssClass + "-exactPwdRBtn";

		private const string ExactPasswordInnerPanelCssClass =
			DefaultCssClass + "-exactPwdInnerPnl";

		private const string PasswordTemplatePanelCssClass =
			DefaultCssClass + "-pwdTplPnl";

		private const string PasswordTemplateRadioButtonCssClass =
			DefaultCssClass + "-pwdTplRBtn";

		private const string PasswordTemplateInnerPanelCssClass =
			DefaultCssClass + "-pwdTplInnerPnl";

		private const string PasswordTemplateTableCssClass =
			DefaultCssClass + "-pwdTemplateTbl";

		private const string PasswordTemplateLabelCellCssClass =
			DefaultCssClass + "-pwdTplLblCell";

		private const string PasswordTemplateTextBoxCellCssClass =
			DefaultCssClass + "-pwdTplTBoxCell";

		private const string PasswordTemplateTextBoxCssClass =
			DefaultCssClass + "-pwdTplTBox";

		private const string CheckBoxesTableCssClass =
			DefaultCssClass + "-cBoxesTbl";

		private const string PwdCheckBoxesCellCssClass =
			DefaultCssClass + "-pwdCBoxesCell";

		private const string UnlockAccountCheckBoxCellCssClass =
			DefaultCssClass + "-unlockCBoxCell";

		private const string PasswordCantBeChangedCheckBoxCssClass =
			DefaultCssClass + "-pwdCantBeChangedCBox";

		private const string PasswordMustBeChangedCheckBoxCssClass =
			DefaultCssClass + "-pwdMustBeChangedCBox";

		private const string PasswordNeverExpiresCheckBoxCssClass =
			DefaultCssClass + "-pwdNeverExpiresCBox";

		private const string UnlockAccountCheckBoxCssClass =
			DefaultCssClass + "-unlockCBox";

		private const string SendVerificationCodePanelCssClass =
			DefaultCssClass + "-verCodePnl";

		private const string SendVerificationCodeLinkCssClass =
			DefaultCssClass + "-verCodeLink";

		/// <summary>
		/// Defines the name of the radiobutton group in which the
		/// <see cref="ExactPasswordPanel"/> and <see cref="PasswordTemplatePanel"/>
		/// are located.
		/// </summary>
		private const string RadioButtonsDefaultGroup =
			"ResetPwdCtrl";

		private ErrorMessagePanel errorPanel;

		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel controlsPanel;
		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel passwordEditorsPanel;

		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel exactPasswordPanel;
		private Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton exactPasswordRadioButton;
		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel exactPasswordInnerPanel;

		private PasswordEditorTable exactPasswordEditorTable;

		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel passwordTemplatePanel;
		private Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton passwordTemplateRadioButton;
		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel passwordTemplateInnerPanel;
		private Daldalio.Adaxes.Web.UI.Common.Controls.TextBox passwordTemplateTextBox;

		// hidden when neither the check boxes nor the verification code panel are visible
		private LiteralControl lineSeparatorControl;

		private Table checkboxesTable;

		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel accountOptionsCheckBoxesPanel;

		private Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox passwordCantBeChangedCheckBox;
		private Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox passwordMustBeChangedCheckBox;
		private Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox passwordNeverExpiresCheckBox;

		private PasswordCheckBoxesManager checkBoxManager;

		// a cell with the "Unlock account" check box
		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel unlockAccountPanel;
		private Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox unlockAccountCheckBox;
		private Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator unlockAccountAccessDeniedValidator;
		private ValidatorCalloutExtender unlockAccountAccessDeniedValidatorEx;

		private Daldalio.Adaxes.Web.UI.Common.Controls.Panel sendVerificationCodePanel;

		private BoundDirectoryObjectInfo targetObject;

		private string passwordDefaultValue;
		private string passwordTemplateDefaultValue = "%username%";
		private ResetPasswordInputType? passwordInputTypeDefaultValue;
		private bool? passwordCantBeChangedDefaultValue;
		private bool? passwordMustBeChangedDefaultValue;
		private bool? passwordNeverExpiresDefaultValue;

		#region Public properties

		ResetPasswordParametersElement configurationParameters = null;

		/// <summary>
		/// Gets or sets parameters that are contained in Adaxes configuration file in
		/// the resetPasswordParameters section. The settings are needed to handle the
		/// .NET framework password strength policy and to render password strength editor.
		/// If these options were not set, default options will be applied.
		/// </summary>
		public ResetPasswordParametersElement ConfigurationParameters
		{
			get
			{
				return configurationParameters;
			}
			set
			{
				configurationParameters = value;
			}
		}

		/// <summary>
		/// Gets control's mode. Depends on number of selected objects:
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/> is set when
		/// there are multiple objects selected and <see cref="ResetPasswordControlMode.SingleObject"/>
		/// when there is only one object selected.
		/// </summary>
		public ResetPasswordControlMode Mode
		{
			get
			{
				// Stored in view state so the mode survives postbacks; with no stored value the
				// control is in single password mode.
				return ViewStateAccessor.GetValue(
					"Mode", ResetPasswordControlMode.SingleObject);
			}

			set
			{
				ViewStateAccessor.SetValue("Mode", value);
			}
		}

		/// <summary>
		/// Gets or sets the password in <see cref="PasswordInputType.ExactPassword"/>
		/// editor.
		/// </summary>
		public string Password
		{
			get
			{
				EnsureChildControls();
				return exactPasswordEditorTable.PasswordEditor.Value;
			}

			set
			{
				EnsureChildControls();
				exactPasswordEditorTable.PasswordEditor.Value = value;
			}
		}

		/// <summary>
		/// Default exact password. Used only when the control is in
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/>.
		/// Default value is null.
		/// </summary>
		/// <remarks>
		/// If both <see cref="PasswordDefaultValue"/> and <see cref="PasswordTemplateDefaultValue"/>
		/// are set, then <see cref="PasswordInputTypeDefaultValue"/> indicates the
		/// selected radiobuttons.
		/// </remarks>
		public string PasswordDefaultValue
		{
			get
			{
				return passwordDefaultValue;
			}
			set
			{
				passwordDefaultValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the effective password in the <see cref="PasswordInputType.Template"/>
		/// editor.
		/// </summary>
		public string PasswordTemplate
		{
			get
			{
				EnsureChildControls();
				return passwordTemplateTextBox.Text;
			}

			set
			{
				EnsureChildControls();
				passwordTemplateTextBox.Text = value;
			}
		}

		/// <summary>
		/// Default password template. Used only when the control is in
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/>.
		/// Default value is "%username%".
		/// </summary>
		/// <remarks>
		/// If both <see cref="PasswordDefaultValue"/> and <see cref="PasswordTemplateDefaultValue"/>
		/// are set, then <see cref="PasswordInputTypeDefaultValue"/> indicates the
		/// selected radiobuttons.
		/// </remarks>
		public string PasswordTemplateDefaultValue
		{
			get
			{
				return passwordTemplateDefaultValue;
			}
			set
			{
				passwordTemplateDefaultValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the <see cref="PasswordInputType.ExactPassword"/>
		/// editor.
		/// </summary>
		public ResetPasswordInputType PasswordInputType
		{
			get
			{
				EnsureChildControls();

				// Single object mode has no radio choice, so it always reports an exact password
				// whatever the radio buttons hold.
				if (Mode == ResetPasswordControlMode.SingleObject)
				{
					return ResetPasswordInputType.TypeExactPassword;
				}
				else if (passwordTemplateRadioButton.Checked)
				{
					return ResetPasswordInputType.GenerateUsingTemplate;
				}
				else
				{
					return ResetPasswordInputType.TypeExactPassword;
				}
			}
			set
			{
				EnsureChildControls();

				// In single object mode the radio buttons are not offered, so the setter ignores
				// the value instead of changing their state.
				if (Mode == ResetPasswordControlMode.SingleObject)
				{
					return;
				}

				// Both the check state and the client visibility of the inner panels are changed
				// together so the shown editor always matches the checked radio button; any value
				// other than ExactPassword selects the template.
				if (value == ResetPasswordInputType.TypeExactPassword)
				{
					exactPasswordRadioButton.Checked = true;
					exactPasswordInnerPanel.ClientVisible = true;

					passwordTemplateRadioButton.Checked = false;
					passwordTemplateInnerPanel.ClientVisible = false;
				}
				else
				{
					exactPasswordRadioButton.Checked = false;
					exactPasswordInnerPanel.ClientVisible = false;

					passwordTemplateRadioButton.Checked = true;
					passwordTemplateInnerPanel.ClientVisible = true;
				}
			}
		}

		/// <summary>
		/// Default input type. The selected editor is indicated with the selected
		/// radiobutton. Used only when the control is in
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/>.
		/// Default value is null.  Value <see cref="ResetPasswordInputType.TypeExactPassword"/>
		/// is the same as false. Value <see cref="ResetPasswordInputType.GenerateUsingTemplate"/> is
		/// the same as true.
		/// </summary>
		/// <remarks>
		/// If both <see cref="PasswordDefaultValue"/> and <see cref="PasswordTemplateDefaultValue"/>
		/// are set, then <see cref="PasswordInputTypeDefaultValue"/> indicates the
		/// selected radiobuttons.
		/// </remarks>
		public ResetPasswordInputType? PasswordInputTypeDefaultValue
		{
			get
			{
				return passwordInputTypeDefaultValue;
			}
			set
			{
				passwordInputTypeDefaultValue = value;
			}
		}

		/// <summary>
		/// Default password cant be changed value. Used only when the control is in
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/>.
		/// Default value is null.
		/// </summary>
		/// <remarks>
		/// The checkbox state is indeterminate if it is set to null and in this case
		/// passwordCantBeChanged is not set on objects.
		/// If the control works with one object, <see cref="PasswordCantBeChangedDefaultValue"/>
		/// is ignored.
		/// </remarks>
		public bool? PasswordCantBeChangedDefaultValue
		{
			get
			{
				return passwordCantBeChangedDefaultValue;
			}
			set
			{
				passwordCantBeChangedDefaultValue = value;
			}
		}

		/// <summary>
		/// Default password must be changed value. Used only when the control is in
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/>.
		/// Default value is null.
		/// </summary>
		/// <remarks>
		/// The checkbox state is indeterminate if it is set to null and in this case
		/// mustChangePasswordAtNextLogon is not set on objects.
		/// If the control works with one object, <see cref="PasswordMustBeChangedDefaultValue"/>
		/// is ignored.
		/// </remarks>
		public bool? PasswordMustBeChangedDefaultValue
		{
			get
			{
				return passwordMustBeChangedDefaultValue;
			}
			set
			{
				passwordMustBeChangedDefaultValue = value;
			}
		}

		/// <summary>
		/// Default password must never expire value. Used only when the control is in
		/// <see cref="ResetPasswordControlMode.MultipleObjects"/>.
		/// Default value is null.
		/// </summary>
		/// <remarks>
		/// The checkbox state is indeterminate if it is set to null and in this case
		/// passwordNeverExpires is not set on objects.
		/// If the control works with one object, <see cref="PasswordNeverExpiresDefaultValue"/>
		/// is ignored.
		/// </remarks>
		public bool? PasswordNeverExpiresDefaultValue
		{
			get
			{
				return passwordNeverExpiresDefaultValue;
			}
			set
			{
				passwordNeverExpiresDefaultValue = value;
			}
		}

		/// <summary>
		/// Contains information about object which is bound to control.
		/// </summary>
		public BoundDirectoryObjectInfo TargetObject
		{
			get
			{
				return targetObject;
			}
			set
			{
				EnsureChildControls();

				// The password editor's target path is kept in step with the bound object because
				// BuildScriptDescriptor uses it to decide whether to send the SMS settings;
				// setting null clears the path as well.
				targetObject = value;

				// set up target object path for password control
				// for executing set new password command
				if (value != null)
				{
					exactPasswordEditorTable.PasswordEditor.TargetObjectPath = targetObject.Path.ToString();
				}
				else
				{
					exactPasswordEditorTable.PasswordEditor.TargetObjectPath = null;
				}
			}
		}

		/// <summary>
		/// Gets access to presenter's RequiredProperties property.
		/// </summary>
		public IList<string> RequiredProperties
		{
			get
			{
				return ResetPasswordControlPresenter.RequiredProperties;
			}
		}

		/// <summary>
		/// Returns collected data for reseting the password.
		/// </summary>
		public ResetPasswordOptions BuildResetPasswordOptions()
		{
			return ((ResetPasswordControlPresenter)Presenter).BuildResetPasswordOptions();
		}

		/// <summary>
		/// Resets values of the control to default.
		/// </summary>
		public void ResetToDefaults()
		{
			((ResetPasswordControlPresenter)Presenter).ResetToDefaults();
		}

		#endregion

		#region Internal properties

		Sf.IErrorMessagePanel ResetPasswordControlPresenter._IResetPasswordControl.ErrorPanel
		{
			get
			{
				EnsureChildControls();
				return errorPanel;
			}
		}

		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.ControlsPanel
		{
			get
			{
				EnsureChildControls();
				return controlsPanel;
			}
		}

		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.PasswordEditorsPanel
		{
			get
			{
				EnsureChildControls();
				return passwordEditorsPanel;
			}
		}

		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.ExactPasswordPanel
		{
			get
			{
				EnsureChildControls();
				return exactPasswordPanel;
			}
		}

		Sf.IRadioButton ResetPasswordControlPresenter._IResetPasswordControl.ExactPasswordRadioButton
		{
			get
			{
				EnsureChildControls();
				return exactPasswordRadioButton;
			}
		}

		/// <summary>
		/// Gets a label with the text "Password:".
		/// </summary>
		public ILabel ExactPasswordPasswordLabel
		{
			get
			{
				EnsureChildControls();
				return exactPasswordEditorTable.PasswordLabel;
			}
		}

		/// <summary>
		/// Gets a label with the text "Confirmation:".
		/// </summary>
		public ILabel ExactPasswordConfirmationLabel
		{
			get
			{
				EnsureChildControls();
				return exactPasswordEditorTable.ConfirmationLabel;
			}
		}

		IPasswordEditor ResetPasswordControlPresenter._IResetPasswordControl.ExactPasswordEditor
		{
			get
			{
				EnsureChildControls();
				return exactPasswordEditorTable.PasswordEditor;
			}
		}

		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.PasswordTemplatePanel
		{
			get
			{
				EnsureChildControls();
				return passwordTemplatePanel;
			}
		}

		Sf.IRadioButton ResetPasswordControlPresenter._IResetPasswordControl.PasswordTemplateRadioButton
		{
			get
			{
				EnsureChildControls();
				return passwordTemplateRadioButton;
			}
		}

		Sf.ITextBox ResetPasswordControlPresenter._IResetPasswordControl.PasswordTemplateTextBox
		{
			get
			{
				EnsureChildControls();
				return passwordTemplateTextBox;
			}
		}

		/// <summary>
		/// Unlike the other accessors this one does not call EnsureChildControls, so it returns
		/// null if read before the child controls are built.
		/// </summary>
		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.AccountOptionsCheckBoxesPanel
		{
			get
			{
				return accountOptionsCheckBoxesPanel;
			}
		}

		Sf.ICheckBox ResetPasswordControlPresenter._IResetPasswordControl.PasswordCantBeChangedCheckBox
		{
			get
			{
				EnsureChildControls();
				return passwordCantBeChangedCheckBox;
			}
		}

		Sf.ICheckBox ResetPasswordControlPresenter._IResetPasswordControl.PasswordMustBeChangedCheckBox
		{
			get
			{
				EnsureChildControls();
				return passwordMustBeChangedCheckBox;
			}
		}

		Sf.ICheckBox ResetPasswordControlPresenter._IResetPasswordControl.PasswordNeverExpiresCheckBox
		{
			get
			{
				EnsureChildControls();
				return passwordNeverExpiresCheckBox;
			}
		}

		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.UnlockAccountPanel
		{
			get
			{
				EnsureChildControls();
				return unlockAccountPanel;
			}
		}

		Sf.ICheckBox ResetPasswordControlPresenter._IResetPasswordControl.UnlockAccountCheckBox
		{
			get
			{
				EnsureChildControls();
				return unlockAccountCheckBox;
			}
		}

		Sf.IBaseValidator ResetPasswordControlPresenter._IResetPasswordControl.UnlockAccountAccessDeniedValidator
		{
			get
			{
				EnsureChildControls();
				return unlockAccountAccessDeniedValidator;
			}
		}

		string ResetPasswordControlPresenter._IResetPasswordControl.UnlockAccountAccessDeniedErrorText
		{
			get
			{
				EnsureChildControls();
				return unlockAccountAccessDeniedValidatorEx.ErrorDescription;
			}
			set
			{
				EnsureChildControls();
				unlockAccountAccessDeniedValidatorEx.ErrorDescription = value;
			}
		}

		bool ResetPasswordControlPresenter._IResetPasswordControl.IsAccountLockedBalloonEnabled
		{
			get
			{
				return IsAccountLockedBalloonEnabled;
			}
			set
			{
				IsAccountLockedBalloonEnabled = value;
			}
		}

		bool ResetPasswordControlPresenter._IResetPasswordControl.IsAccountNotLockedBalloonEnabled
		{
			get
			{
				return IsAccountNotLockedBalloonEnabled;
			}
			set
			{
				IsAccountNotLockedBalloonEnabled = value;
			}
		}

		Sf.IPanel ResetPasswordControlPresenter._IResetPasswordControl.SmsVerificationCodePanel
		{
			get
			{
				EnsureChildControls();
				return sendVerificationCodePanel;
			}
		}

		#endregion

		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();

			// When both the exact password and template choices are shown, the editors panel gets
			// an extra class so the two radio options can be laid out side by side; with only one
			// shown the class is left off.
			if (exactPasswordPanel.Visible && passwordTemplatePanel.Visible)
			{
				HtmlUtils.AddCssClass(passwordEditorsPanel, PasswordEditorsPanelBothItemsCssClass);
			}

			// The table is hidden only when both of its cells would be empty, so a visible unlock
			// cell keeps the table even if the account option check boxes are hidden, and the
			// reverse.
			if (!accountOptionsCheckBoxesPanel.Visible && !unlockAccountPanel.Visible)
			{
				checkboxesTable.Visible = false;
			}

			// This check must come after the table check above, because it reads the table
			// visibility that step may have just cleared; swapping them would leave a separator
			// above nothing.
			if (!checkboxesTable.Visible && !sendVerificationCodePanel.Visible)
			{
				lineSeparatorControl.Visible = false;
			}

			base.Render(writer);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			cssClassBuilder.AddCssClass(DefaultCssClass);

			switch(Mode)
			{
				case ResetPasswordControlMode.SingleObject:
				{
					cssClassBuilder.AddCssClass(SingleObjectModeCssClass);
					break;
				}
				case ResetPasswordControlMode.MultipleObjects:
				{
					cssClassBuilder.AddCssClass(MultipleObjectModeCssClass);
					break;
				}
			}
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if(descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// The SMS handler key and object path go to the client only when a target path is set,
			// which happens through TargetObject; with no bound object the client script receives
			// neither property.
			if (!string.IsNullOrEmpty(exactPasswordEditorTable.PasswordEditor.TargetObjectPath))
			{
				descriptor.AddProperty("sendSmsCallbackHandlerKey",
					"SendSmsHandler");

				descriptor.AddProperty("targetObjectPath",
					exactPasswordEditorTable.PasswordEditor.TargetObjectPath);
			}

			// Each balloon flag is sent only when true, so the client script must treat a missing
			// property as false.
			if (IsAccountLockedBalloonEnabled)
			{
				descriptor.AddProperty("isAccountLockedBalloonEnabled", IsAccountLockedBalloonEnabled);
			}

			if (IsAccountNotLockedBalloonEnabled)
			{
				descriptor.AddProperty("isAccountNotLockedBalloonEnabled", IsAccountNotLockedBalloonEnabled);
			}
		}

		protected override IPresenter CreatePresenter()
		{
			return new ResetPasswordControlPresenter(this);
		}

		protected override void PopulateContentPanel()
		{
			// The error panel starts hidden and is added first so any message appears above the
			// inputs.
			errorPanel = new ErrorMessagePanel();
			ContentPanel.Controls.Add(errorPanel);
			errorPanel.Visible = false;

			controlsPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			ContentPanel.Controls.Add(controlsPanel);
			controlsPanel.CssClass = ControlsPanelCssClass;

			passwordEditorsPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			controlsPanel.Controls.Add(passwordEditorsPanel);
			passwordEditorsPanel.CssClass = PasswordEditorsPanelCssClass;

			PopulatePasswordEditorsPanel();

			// The separator sits between the password editors and the option check boxes; Render
			// hides it when nothing follows it.
			lineSeparatorControl = new LiteralControl("<hr class=\"pwdCtrl-hr\"/>");
			controlsPanel.Controls.Add(lineSeparatorControl);

			checkboxesTable = new Table();
			controlsPanel.Controls.Add(checkboxesTable);
			checkboxesTable.CssClass = CheckBoxesTableCssClass;

			TableRow checkboxesTableRow = new TableRow();
			checkboxesTable.Rows.Add(checkboxesTableRow);

			TableCell checkboxesTableCell1 = new TableCell();
			checkboxesTableRow.Cells.Add(checkboxesTableCell1);
			checkboxesTableCell1.CssClass = PwdCheckBoxesCellCssClass;

			accountOptionsCheckBoxesPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			checkboxesTableCell1.Controls.Add(accountOptionsCheckBoxesPanel);

			Daldalio.Adaxes.Web.UI.Common.Controls.Panel pwdMustBeChangedPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			accountOptionsCheckBoxesPanel.Controls.Add(pwdMustBeChangedPanel);

			passwordMustBeChangedCheckBox = new Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox();
			passwordMustBeChangedCheckBox.ID = "MustChangeCBox";
			pwdMustBeChangedPanel.Controls.Add(passwordMustBeChangedCheckBox);
			passwordMustBeChangedCheckBox.CssClass = PasswordMustBeChangedCheckBoxCssClass + " checkbox";
			passwordMustBeChangedCheckBox.Text = SfRes.UserMustChangePassword;
			// The explicit value lets the client script tell this check box apart from the others
			// in the form data.
			passwordMustBeChangedCheckBox.InputAttributes["value"] = "MustChange";

			Daldalio.Adaxes.Web.UI.Common.Controls.Panel pwdCantBeChangedPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			accountOptionsCheckBoxesPanel.Controls.Add(pwdCantBeChangedPanel);

			passwordCantBeChangedCheckBox = new Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox();
			passwordCantBeChangedCheckBox.ID = "CanNotChangeCBox";
			pwdCantBeChangedPanel.Controls.Add(passwordCantBeChangedCheckBox);
			passwordCantBeChangedCheckBox.CssClass = PasswordCantBeChangedCheckBoxCssClass + " checkbox";
			passwordCantBeChangedCheckBox.Text = SfRes3.UserCanNotChangePassword;

			Daldalio.Adaxes.Web.UI.Common.Controls.Panel pwdNeverExpiresPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			accountOptionsCheckBoxesPanel.Controls.Add(pwdNeverExpiresPanel);

			passwordNeverExpiresCheckBox = new Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox();
			passwordNeverExpiresCheckBox.ID = "NeverExpiredCBox";
			pwdNeverExpiresPanel.Controls.Add(passwordNeverExpiresCheckBox);
			passwordNeverExpiresCheckBox.CssClass = PasswordNeverExpiresCheckBoxCssClass + " checkbox";
			passwordNeverExpiresCheckBox.Text = SfRes3.PasswordNeverExpired;

			// The manager is given the check box IDs rather than the controls, so those IDs must
			// stay in step with the ones set on the check boxes above.
			checkBoxManager = new PasswordCheckBoxesManager();
			checkBoxManager.ID = "CBoxManager";
			accountOptionsCheckBoxesPanel.Controls.Add(checkBoxManager);

			checkBoxManager.MustChangePasswordCheckBoxID =
				passwordMustBeChangedCheckBox.ID;

			checkBoxManager.CanNotChangePasswordCheckBoxID =
				passwordCantBeChangedCheckBox.ID;

			checkBoxManager.PasswordNeverExpireCheckBoxID =
				passwordNeverExpiresCheckBox.ID;

			TableCell checkboxesTableCell2 = new TableCell();
			checkboxesTableRow.Cells.Add(checkboxesTableCell2);
			checkboxesTableCell2.CssClass =
				UnlockAccountCheckBoxCellCssClass;

			unlockAccountPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			checkboxesTableCell2.Controls.Add(unlockAccountPanel);

			unlockAccountCheckBox = new Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox();
			unlockAccountCheckBox.ID = "UnlockCBox";
			unlockAccountPanel.Controls.Add(unlockAccountCheckBox);
			unlockAccountCheckBox.CssClass = UnlockAccountCheckBoxCssClass + " checkbox";
			unlockAccountCheckBox.Text = SfRes2.UnlockAccount;

			unlockAccountAccessDeniedValidator = new Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator();
			unlockAccountAccessDeniedValidator.ID = "UnlockAccessDeniedVal";
			unlockAccountPanel.Controls.Add(unlockAccountAccessDeniedValidator);

			// The validator is tied to the unlock check box by ID, so renaming that ID also
			// requires updating this line.
			unlockAccountAccessDeniedValidator.ControlToValidate = unlockAccountCheckBox.ID;
			unlockAccountAccessDeniedValidator.ErrorMessage = SfRes2.AccessDenied;
			unlockAccountAccessDeniedValidator.ClientValidationFunction =
				"Daldalio.Adaxes.ResetPasswordInputType._validateUnlockAccessDenied";
			//invisible validators aren't working properly under some circumstances
			unlockAccountAccessDeniedValidator.Display = ValidatorDisplay.None;
			unlockAccountAccessDeniedValidator.SetFocusOnError = false;
			// Validation runs only on submit, so the access denied callout does not appear while
			// the user is just toggling the check box.
			unlockAccountAccessDeniedValidator.PerformValidationOnlyOnSubmit = true;

			unlockAccountAccessDeniedValidatorEx = new ValidatorCalloutExtender();
			unlockAccountAccessDeniedValidatorEx.ID = "UnlockAccessDeniedValEx";
			unlockAccountPanel.Controls.Add(unlockAccountAccessDeniedValidatorEx);

			// The callout extender finds its validator by ID, so the two IDs must stay matched.
			unlockAccountAccessDeniedValidatorEx.TargetControlID =
				unlockAccountAccessDeniedValidator.ID;

			sendVerificationCodePanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			controlsPanel.Controls.Add(sendVerificationCodePanel);
			sendVerificationCodePanel.CssClass = SendVerificationCodePanelCssClass;

			Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink sendVerificationCodeLink =
				new Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink();
			sendVerificationCodePanel.Controls.Add(sendVerificationCodeLink);
			sendVerificationCodeLink.CssClass = SendVerificationCodeLinkCssClass + " link";
			// The link goes nowhere by itself; the click is handled by the client script that uses
			// the SMS handler key.
			sendVerificationCodeLink.NavigateUrl = "javascript:{}";
			sendVerificationCodeLink.Text = SfRes.SendSmsVerificationCode;
		}

		/// <summary>
		/// Defines the name of the validation group assigned to the controls inside the control.
		/// </summary>
		public string ValidationGroup
		{
			get
			{
				EnsureChildControls();
				return exactPasswordEditorTable.PasswordEditor.ValidationGroup;
			}
			set
			{
				EnsureChildControls();

				// The password editor and the unlock validator share one group so both are checked
				// by the same submit.
				exactPasswordEditorTable.PasswordEditor.ValidationGroup = value;
				unlockAccountAccessDeniedValidator.ValidationGroup = value;
			}
		}

		/// <summary>
		/// Gets or sets AccountNotLocked (unlock account) balloon state.
		/// </summary>
		bool IsAccountNotLockedBalloonEnabled
		{
			get
			{
				// Defaults to false when nothing was stored, which also means the flag is not sent
				// to the client script.
				return ViewStateAccessor.GetValue<bool>(
					"IsAccountNotLockedBalloonEnabled", false);
			}

			set
			{
				ViewStateAccessor.SetValue("IsAccountNotLockedBalloonEnabled", value);
			}
		}

		/// <summary>
		/// Gets or sets AccountLockedOut (unlock account) balloon state.
		/// </summary>
		bool IsAccountLockedBalloonEnabled
		{
			get
			{
				return ViewStateAccessor.GetValue<bool>(
					"IsAccountLockedBalloonEnabled", false);
			}

			set
			{
				ViewStateAccessor.SetValue("IsAccountLockedBalloonEnabled", value);
			}
		}

		#region Controls and methods for populating

		private void PopulatePasswordEditorsPanel()
		{
			exactPasswordPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			passwordEditorsPanel.Controls.Add(exactPasswordPanel);
			exactPasswordPanel.CssClass = ExactPasswordPanelCssClass;

			exactPasswordRadioButton = new Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton();
			exactPasswordRadioButton.ID = "EPwdRBtn";
			// set radiobutton's groupname
			exactPasswordRadioButton.GroupName = RadioButtonsDefaultGroup;
			exactPasswordPanel.Controls.Add(exactPasswordRadioButton);
			exactPasswordRadioButton.CssClass = ExactPasswordRadioButtonCssClass + " radioBtn";
			exactPasswordRadioButton.Text = SfRes2.PasswordCustomRadio;
			// check the radiobutton by default
			exactPasswordRadioButton.Checked = true;

			exactPasswordInnerPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			exactPasswordPanel.Controls.Add(exactPasswordInnerPanel);
			exactPasswordInnerPanel.CssClass = ExactPasswordInnerPanelCssClass;

			exactPasswordEditorTable = new PasswordEditorTable();
			exactPasswordEditorTable.ID = "EPwdTbl";
			exactPasswordInnerPanel.Controls.Add(exactPasswordEditorTable);

			passwordTemplatePanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			passwordEditorsPanel.Controls.Add(passwordTemplatePanel);
			passwordTemplatePanel.CssClass = PasswordTemplatePanelCssClass;

			passwordTemplateRadioButton = new Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton();
			passwordTemplateRadioButton.ID = "PwdTplRBtn";
			// set radiobutton's groupname
			passwordTemplateRadioButton.GroupName = RadioButtonsDefaultGroup;
			passwordTemplatePanel.Controls.Add(passwordTemplateRadioButton);
			passwordTemplateRadioButton.CssClass = PasswordTemplateRadioButtonCssClass + " radioBtn";
			passwordTemplateRadioButton.Text = SfRes2.PasswordAutoRadio;

			passwordTemplateInnerPanel = new Daldalio.Adaxes.Web.UI.Common.Controls.Panel();
			passwordTemplatePanel.Controls.Add(passwordTemplateInnerPanel);
			passwordTemplateInnerPanel.CssClass = PasswordTemplateInnerPanelCssClass;

			Table passwordTemplateTable = new Table();
			passwordTemplateInnerPanel.Controls.Add(passwordTemplateTable);
			passwordTemplateTable.CssClass = PasswordTemplateTableCssClass;

			TableRow tRow = new TableRow();
			passwordTemplateTable.Rows.Add(tRow);

			TableCell tCell1 = new TableCell();
			tRow.Cells.Add(tCell1);
			tCell1.CssClass = PasswordTemplateLabelCellCssClass;

			Daldalio.Adaxes.Web.UI.Common.Controls.Label passwordTemplateLabel =
				new Daldalio.Adaxes.Web.UI.Common.Controls.Label();
			tCell1.Controls.Add(passwordTemplateLabel);
			passwordTemplateLabel.Text = SfRes.PasswordTemplateColon;

			TableCell tCell2 = new TableCell();
			tRow.Cells.Add(tCell2);
			tCell2.CssClass = PasswordTemplateTextBoxCellCssClass;

			passwordTemplateTextBox = new Daldalio.Adaxes.Web.UI.Common.Controls.TextBox();
			passwordTemplateTextBox.ID = "PwdTplTBox";
			tCell2.Controls.Add(passwordTemplateTextBox);
			passwordTemplateTextBox.CssClass = PasswordTemplateTextBoxCssClass + " textBox";

			Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink passwordExampleLink =
				new Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink();
			passwordExampleLink.ID = "TPwdExampleLink";
			tCell2.Controls.Add(passwordExampleLink);
			passwordExampleLink.CssClass = "link";
			passwordExampleLink.Text = SfRes.ViewExamples;
			passwordExampleLink.NavigateUrl = "javascript:{}";

			ToolTip passwordToolTip = new ToolTip();
			tCell2.Controls.Add(passwordToolTip);

			// The tooltip attaches to the example link by ID, so the two IDs must stay matched.
			passwordToolTip.TargetControlID = passwordExampleLink.ID;
			passwordToolTip.Width = new Unit(400, UnitType.Pixel);
			passwordToolTip.Text = SfRes.ResetPasswordViewExampleDescription;
			passwordToolTip.CssClass = "toolTip";
		}

		/// <summary>
		/// Describes the contents of the exact password editor table.
		/// Contains a common label "Password:", a common label "Confirmation:" and a
		/// password editor.
		/// </summary>
		private class PasswordEditorTable: Table, INamingContainer
		{
			private Daldalio.Adaxes.Web.UI.Common.Controls.Label passwordLabel;
			private Daldalio.Adaxes.Web.UI.Common.Controls.Label confirmationLabel;
			private PasswordEditor passwordEditor;

			protected override void CreateChildControls()
			{
				TableRow rootRow = new TableRow();
				Rows.Add(rootRow);

				TableCell labelsCell = new TableCell();
				rootRow.Cells.Add(labelsCell);
				labelsCell.CssClass = PasswordEditorTableLabelsCellCssClass;

				passwordLabel = new Daldalio.Adaxes.Web.UI.Common.Controls.Label();
				labelsCell.Controls.Add(passwordLabel);
				passwordLabel.CssClass = PasswordEditorTablePasswordLabelCssClass + " fieldName";
				passwordLabel.Text = SfRes.PasswordColon;

				confirmationLabel = new Daldalio.Adaxes.Web.UI.Common.Controls.Label();
				labelsCell.Controls.Add(confirmationLabel);
				confirmationLabel.CssClass = PasswordEditorTableConfirmationLabelCssClass + " fieldName";
				confirmationLabel.Text = SfRes.ConfirmationColon;

				TableCell passwordEditorCell = new TableCell();
				rootRow.Cells.Add(passwordEditorCell);
				passwordEditorCell.CssClass = PasswordEditorTablePasswordEditorCellCssClass;

				passwordEditor = new PasswordEditor();
				passwordEditorCell.Controls.Add(passwordEditor);
			}

			/// <summary>
			/// Renders the control to the specified HTML writer.
			/// </summary>
			/// <param name="writer">
			/// The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives
			/// the rendered output.
			/// </param>
			protected override void Render(HtmlTextWriter writer)
			{
				// The table's own class is appended at render time, so any class set by the owner
				// is kept rather than replaced.
				CssClass = HtmlUtils.AddCssClass(CssClass, PasswordEditorTableCssClass);
				base.Render(writer);
			}

			/// <summary>
			/// Gets a label with the text "Password:".
			/// </summary>
			public Daldalio.Adaxes.Web.UI.Common.Controls.Label PasswordLabel
			{
				get
				{
					EnsureChildControls();
					return passwordLabel;
				}
			}

			/// <summary>
			/// Gets a label with the text "Confirmation:".
			/// </summary>
			public Daldalio.Adaxes.Web.UI.Common.Controls.Label ConfirmationLabel
			{
				get
				{
					EnsureChildControls();
					return confirmationLabel;
				}
			}

			/// <summary>
			/// Gets a password editor itself.
			/// </summary>
			public PasswordEditor PasswordEditor
			{
				get
				{
					EnsureChildControls();
					return passwordEditor;
				}
			}
		}

		#endregion
	}
}
