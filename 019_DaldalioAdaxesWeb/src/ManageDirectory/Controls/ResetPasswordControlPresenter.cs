/*
 * Drives a reset-password control through its page lifecycle. The constructor hooks the view's
 * Load and PreRender events. The first full setup waits until PreRender, and only runs if the view
 * is visible. Later requests redo the setup on Load. Each setup pass feeds the configured
 * parameters through four Init methods, which set visibility, read-only state and default values,
 * and then ResetToDefaults copies those defaults into the controls. The isFirstInitPerformed flag
 * is carried across postbacks in control state. BuildResetPasswordOptions reads the final checkbox
 * state back into a ResetPasswordOptions instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Web.UI;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Controls reset password control behavior.
	/// </summary>
	public class ResetPasswordControlPresenter : PasswordManagementControlPresenter
	{
		/// <summary>
		/// View contract the presenter works against: the panels, editors, checkboxes and balloon
		/// flags it shows, hides, fills and reads.
		/// </summary>
		public interface _IResetPasswordControl : _IPasswordManagementControl, IResetPasswordControl
		{
			IErrorMessagePanel ErrorPanel { get; }

			IPanel ControlsPanel { get; }
			IPanel PasswordEditorsPanel { get; }

			IPanel ExactPasswordPanel { get; }
			IRadioButton ExactPasswordRadioButton { get; }
			IPasswordEditor ExactPasswordEditor { get; }
			ILabel ExactPasswordPasswordLabel { get; }
			ILabel ExactPasswordConfirmationLabel { get; }

			IPanel PasswordTemplatePanel { get; }
			IRadioButton PasswordTemplateRadioButton { get; }
			ITextBox PasswordTemplateTextBox { get; }

			IPanel AccountOptionsCheckBoxesPanel { get; }
			ICheckBox PasswordCantBeChangedCheckBox { get; }
			ICheckBox PasswordMustBeChangedCheckBox { get; }
			ICheckBox PasswordNeverExpiresCheckBox { get; }

			IPanel UnlockAccountPanel { get; }
			ICheckBox UnlockAccountCheckBox { get; }

			IBaseValidator UnlockAccountAccessDeniedValidator { get; }
			string UnlockAccountAccessDeniedErrorText { set; get; }
			bool IsAccountNotLockedBalloonEnabled { set; get; }
			bool IsAccountLockedBalloonEnabled { set; get; }

			IPanel SmsVerificationCodePanel { get; }
		}

		/// <summary>
		/// The five directory properties this presenter reads or checks for permission on the
		/// target object: three account-option properties, lockoutTime for unlocking, and the
		/// computed account-control value for lockout state.
		/// </summary>
		public static readonly ReadOnlyCollection<string> RequiredProperties = new ReadOnlyCollection<string>(new []
		{
			"userAccountControl", "adm-CanNotChangePassword", "pwdLastSet", "lockoutTime", "msDS-User-Account-Control-Computed"
		});

		/// <summary>
		/// False until PreRender has done the first full setup. Saved in control state, so later
		/// postbacks take the Load path instead.
		/// </summary>
		private bool isFirstInitPerformed;
		/// <summary>
		/// Caches the lockout state of the target object; null until IsTargetObjectAccountLocked
		/// first computes it.
		/// </summary>
		private bool? isTargetObjectAccountLocked;
		private readonly WebInterfaceSection configSection;


		#region Initialization

		/// <exception cref="ArgumentNullException"><i>view</i>&nbsp;is <see langword="null"/></exception>
		public ResetPasswordControlPresenter(_IResetPasswordControl view)
			: this(view, PasswordManagementInfo.Instance, WebInterfaceSection.ReadOnlyInstance)
		{
		}

		/// <exception cref="ArgumentNullException">
		/// <i>view</i>&nbsp;is <see langword="null"/> -or- <i>passwordManagementInfo</i>&nbsp;is <see langword="null"/>
		/// </exception>
		internal ResetPasswordControlPresenter(
			_IResetPasswordControl view, PasswordManagementInfo passwordManagementInfo, WebInterfaceSection configSection)
			: base(view, passwordManagementInfo)
		{
			if (configSection == null)
			{
				throw new ArgumentNullException("configSection");
			}
			this.configSection = configSection;

			// Both handlers are needed: Load redoes setup on later requests, and PreRender
			// performs the first full setup.
			View.Load += View_Load;
			View.PreRender += View_PreRender;
		}

		#endregion // Initialization

		#region PasswordManagementControlPresenter Members

		protected new _IResetPasswordControl View
		{
			get { return (_IResetPasswordControl)base.View; }
		}

		/// <summary>
		/// Always true, so the Pair built in SaveControlState is restored through LoadControlState.
		/// </summary>
		protected override bool RequiredControlState
		{
			get
			{
				return true;
			}
		}

		protected override void LoadControlState(object state)
		{
			// The layout must match SaveControlState: First holds the base state and Second holds
			// the first-setup flag.
			var pair = (Pair)state;
			base.LoadControlState(pair.First);
			isFirstInitPerformed = (bool)pair.Second;
		}

		protected override object SaveControlState()
		{
			object state = base.SaveControlState();
			return new Pair(state, isFirstInitPerformed);
		}

		protected override string GetCustomMessage()
		{
			return this.PasswordManagementInfo.ResetPasswordCustomMessage;
		}

		#endregion // PasswordManagementControlPresenter

		/// <summary>
		/// Builds reset password options based on the user's input in the controls.
		/// </summary>
		/// <returns>An instance of the <see cref="ResetPasswordOptions"/> class.</returns>
		public ResetPasswordOptions BuildResetPasswordOptions()
		{
			bool mustChangePassword = View.PasswordMustBeChangedCheckBox.Checked;
			bool cannotChangePassword = View.PasswordCantBeChangedCheckBox.Checked;
			bool neverExpires = View.PasswordNeverExpiresCheckBox.Checked;
			var accountOptions = new ResetPasswordAccountOptions(
				mustChangePassword, cannotChangePassword, neverExpires);

			var unlockAccount = false;
			// A hidden unlock panel yields false even if its checkbox is still checked, so
			// unlocking is only requested when the panel was offered.
			if (View.UnlockAccountPanel.Visible && View.UnlockAccountCheckBox.Checked)
			{
				unlockAccount = true;
			}
			var options = new ResetPasswordOptions(accountOptions, unlockAccount);
			return options;
		}

		/// <summary>
		/// Resets all the controls to their default values.
		/// </summary>
		public void ResetToDefaults()
		{
			// Passing true restores every control, including the password, template, input type
			// and unlock checkbox.
			ResetToDefaults(true);
		}

		#region Inner implementation

		/// <summary>
		/// Performs initial setup of the control.
		/// </summary>
		private void LoadView()
		{
			// The control's initialization can't be performed at OnInit stage because of the following:
			// the control's parent page could set the <TargetObject> property at the OnLoad stage;
			// when performing the initialization, the control needs the TargetObject's value to be set.
			if (isFirstInitPerformed)
			{
				// On postbacks after the first setup, configuration is applied again with a
				// partial reset, so user input in enabled, visible controls survives.
				LoadView(false);
			}
		}

		/// <summary>
		/// Performs control initialization at the PreRender
		/// in case if the initialization at the Init was suspended
		/// but the user switched another tab causing the control to hide.
		/// </summary>
		private void PreRenderView()
		{
			// The flag is set after LoadView, so a hidden control is set up on whichever later
			// request it first renders visible.
			if (View.Visible && !isFirstInitPerformed)
			{
				LoadView(true);
				isFirstInitPerformed = true;
			}
		}

		private void LoadView(bool isFirstInit)
		{
			// A missing parameters element falls back to a new instance, so the Init methods never
			// see null.
			var configurationParameters =
				View.ConfigurationParameters ?? new ResetPasswordParametersElement();
			InitPasswordEditorsPanelControls(configurationParameters);
			InitAccountOptionsControls(configurationParameters);
			InitUnlockAccountControls(configurationParameters);
			InitSmsVerificationControls(configurationParameters);

			bool resetAllControls = isFirstInit;
			ResetToDefaults(resetAllControls);
		}

		private void InitPasswordEditorsPanelControls(ResetPasswordParametersElement configurationParameters)
		{
			// Single-object mode has no template choice, so the radio button and template panel
			// are hidden. Multi-object mode hides the policy link instead.
			if (View.Mode == ResetPasswordControlMode.SingleObject)
			{
				View.ExactPasswordRadioButton.Visible = false;
				View.PasswordTemplatePanel.Visible = false;
			}
			else
			{
				View.ExactPasswordEditor.IsPasswordPolicyLinkVisible = false;
			}

			string defaultTemplate = configurationParameters.DefaultTemplate;
			if (!string.IsNullOrEmpty(defaultTemplate))
			{
				if (View.Mode == ResetPasswordControlMode.SingleObject)
				{
					// #20914: resolve the default template value against the target object
					defaultTemplate = ValueReferenceUtils.Resolve(defaultTemplate, View.TargetObject.AdmObject, View.Context, true);

					// In single-object mode the resolved template becomes the default exact
					// password rather than a template.
					View.PasswordDefaultValue = defaultTemplate;
				}
				else
				{
					View.PasswordTemplateDefaultValue = defaultTemplate;
					View.PasswordInputTypeDefaultValue = ResetPasswordInputType.GenerateUsingTemplate;
				}
			}

			// Read-only in single mode locks the exact-password editor; in multi mode it forces
			// template generation and makes the template itself read-only.
			if (configurationParameters.IsPasswordReadOnly)
			{
				if (View.Mode == ResetPasswordControlMode.SingleObject)
				{
					View.ExactPasswordEditor.ReadOnly = true;
					View.ExactPasswordConfirmationLabel.Visible = false;
				}
				else
				{
					View.PasswordInputTypeDefaultValue = ResetPasswordInputType.GenerateUsingTemplate;
					View.ExactPasswordPanel.Visible = false;
					View.PasswordTemplateRadioButton.Visible = false;
					View.PasswordTemplateTextBox.ReadOnly = true;
				}
			}

			if (!configurationParameters.IsGenerateLinkVisible)
			{
				View.ExactPasswordEditor.IsGenerateLinkVisible = false;
			}

			if (!configurationParameters.IsViewPasswordPolicyLinkVisible)
			{
				View.ExactPasswordEditor.IsPasswordPolicyLinkVisible = false;
			}

			if (!configurationParameters.IsSpelloutLinkVisible)
			{
				View.ExactPasswordEditor.IsSpellOutLinkVisible = false;
			}
		}

		private void InitAccountOptionsControls(ResetPasswordParametersElement configurationParameters)
		{
			View.PasswordMustBeChangedDefaultValue = configurationParameters.MustChangePasswordAtNextLogonDefaultValue;
			View.PasswordCantBeChangedDefaultValue = configurationParameters.CannotChangePasswordDefaultValue;
			View.PasswordNeverExpiresDefaultValue = configurationParameters.PasswordNeverExpiresDefaultValue;

			// These values from the target object override the configured defaults just assigned
			// above.
			if (configurationParameters.LoadAccountOptionsForSingleUser &&
				View.Mode == ResetPasswordControlMode.SingleObject &&
				View.TargetObject != null)
			{
				ResetPasswordAccountOptions options =
					ResetPasswordAccountOptions.CreateFromDirectoryObject(View.TargetObject);
				View.PasswordMustBeChangedDefaultValue = options.PasswordMustBeChanged;
				View.PasswordCantBeChangedDefaultValue = options.PasswordCantBeChanged;
				View.PasswordNeverExpiresDefaultValue = options.PasswordNeverExpires;
			}

			// Hiding the panel takes precedence; the read-only branch only applies when the
			// options are visible.
			if (!configurationParameters.AreAccountOptionsVisible)
			{
				View.AccountOptionsCheckBoxesPanel.Visible = false;
			}
			else if (configurationParameters.AreAccountOptionsReadonly)
			{
				View.PasswordMustBeChangedCheckBox.Enabled = false;
				View.PasswordCantBeChangedCheckBox.Enabled = false;
				View.PasswordNeverExpiresCheckBox.Enabled = false;
			}

			//#21020
			//for single object mode, in case if there are some of the user account options
			//that are restricted to be modified and are not equal to the default ones,
			//we create a "custom access denied" validator by hiding the control panel and
			//showing a user-friendly error message
			//in case if only a part of password settings is equal to the default values,
			//we don't generate the "custom access denied" since some functionality is still allowed
			if (View.Mode == ResetPasswordControlMode.SingleObject && View.TargetObject != null)
			{
				// At most three entries are added, one per option property.
				var notAllowedProperties = new List<string>(3);

				// Each non-modifiable property is recorded, so the error message can name exactly
				// the blocked ones.
				if (!View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("userAccountControl"))
				{
					notAllowedProperties.Add("userAccountControl");
				}
				if (!View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("adm-CanNotChangePassword"))
				{
					notAllowedProperties.Add("adm-CanNotChangePassword");
				}
				if (!View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("pwdLastSet"))
				{
					notAllowedProperties.Add("pwdLastSet");
				}

				// Any blocked property disables all three checkboxes, so ResetToDefaults will
				// force them to the defaults. If the object's current options differ from those
				// defaults, the reset would change protected values, so the form is replaced by
				// the error. Example: pwdLastSet is blocked, the must-change default is true, and
				// the object has false, so the error is shown.
				if (notAllowedProperties.Count > 0)
				{
					View.PasswordCantBeChangedCheckBox.Enabled = false;
					View.PasswordMustBeChangedCheckBox.Enabled = false;
					View.PasswordNeverExpiresCheckBox.Enabled = false;
					var options = ResetPasswordAccountOptions.CreateFromDirectoryObject(View.TargetObject);
					if (options.PasswordMustBeChanged != View.PasswordMustBeChangedDefaultValue ||
						options.PasswordCantBeChanged != View.PasswordCantBeChangedDefaultValue ||
						options.PasswordNeverExpires != View.PasswordNeverExpiresDefaultValue)
					{
						View.ControlsPanel.Visible = false;
						View.ErrorPanel.Visible = true;
						View.ErrorPanel.ErrorMessage = BuildAccessDeniedMessage(notAllowedProperties);
					}
				}
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2202",
			Justification="The code is expected to only read the serviceSchema.")]
		private string BuildAccessDeniedMessage(List<string> notAllowedProperties)
		{
			IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(View.Context);
			Daldalio.Adaxes.Interop.Adsi.Schema.IAdmServiceSchema serviceSchema = service.Schema;
			string propertiesPart;
			// Example with one name A: the result is just the enclosed A, and the and-template is
			// not used.
			if (notAllowedProperties.Count == 1)
			{
				propertiesPart = GetEnclosedPropertyDisplayName(notAllowedProperties[0], serviceSchema);
			}
			else
			{
				var sb = new StringBuilder();
				// Joins every name except the last. Example: with A, B, C the loop appends "A, B"
				// (the comma only while i is below Count − 2), then the and-template combines that
				// with C. With two names, only A is appended and no comma is added.
				for (int i = 0; i < notAllowedProperties.Count - 1; i++)
				{
					sb.Append(GetEnclosedPropertyDisplayName(notAllowedProperties[i], serviceSchema));
					if (i < notAllowedProperties.Count - 2)
					{
						sb.Append(", ");
					}
				}
				string lastPropertyDisplayName =
					GetEnclosedPropertyDisplayName(notAllowedProperties[notAllowedProperties.Count - 1], serviceSchema);
				propertiesPart = string.Format(
					CultureInfo.CurrentCulture, Strings.AndTemplate, sb, lastPropertyDisplayName);
			}
			string msg = string.Format(
					CultureInfo.CurrentCulture, Strings.ErrorResetPwdNotAllowedPropertiesTemplate, propertiesPart);
			// The final formatted text passes through EnsureAccuracy before it is returned.
			return FormattedMessageUtils.EnsureAccuracy(msg);
		}

		[SuppressMessage("Microsoft.Usage", "CA2202",
			Justification = "The code is expected to only read the serviceSchema.")]
		private static string GetEnclosedPropertyDisplayName(
			string propertyName, Daldalio.Adaxes.Interop.Adsi.Schema.IAdmServiceSchema serviceSchema)
		{
			// Display names are looked up for the "user" class in the nearest service's schema,
			// then enclosed for use in the message.
			string displayName = AdsiSchemaHelper.GetPropertyDisplayName(propertyName, "user", serviceSchema);
			return FormattedMessageUtils.EnclosePropertyName(displayName, false);
		}

		private void InitUnlockAccountControls(ResetPasswordParametersElement configurationParameters)
		{
			// The unlock panel is hidden if the operation is disabled in the web interface section
			// or not enabled in these parameters.
			if (ConfigurationHelper.IsOperationDisabled("unlockAccount", configSection) ||
				!configurationParameters.IsUnlockAccountEnabled)
			{
				View.UnlockAccountPanel.Visible = false;
			}
			else
			{
				if (View.Mode == ResetPasswordControlMode.SingleObject)
				{
					// The access-denied validator is active only when lockoutTime cannot be
					// modified on the target.
					View.UnlockAccountAccessDeniedValidator.Enabled = !IsUnlockAccountOperationAllowed();

					View.UnlockAccountAccessDeniedErrorText = string.Format(
						CultureInfo.CurrentCulture, Strings.AccessDeniedUnlockBalloonText, View.TargetObject.Name);
					
					// adding info balloons for unlock account control
					if (IsTargetObjectAccountLocked())
					{
						View.IsAccountLockedBalloonEnabled = true;
						View.IsAccountNotLockedBalloonEnabled = false;
					}
					else
					{
						View.IsAccountLockedBalloonEnabled = false;
						View.IsAccountNotLockedBalloonEnabled = true;
					}
				}
				else
				{
					// In multi-object mode there is no single target to check permissions on, so
					// the validator stays off.
					View.UnlockAccountAccessDeniedValidator.Enabled = false;
				}
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2202",
			Justification = "FeatureNotSupportedException always disposes the Thunk proxy.")]
		private void InitSmsVerificationControls(ResetPasswordParametersElement configurationParameters)
		{
			// The SMS panel stays visible only with a single known target, sendSms not disabled,
			// SMS verification enabled, and the service reporting support. Every other path hides
			// it.
			if (View.Mode == ResetPasswordControlMode.SingleObject && View.TargetObject != null)
			{
				if (!ConfigurationHelper.IsOperationDisabled("sendSms", configSection) &&
					configurationParameters.IsSendSmsVerificationEnabled)
				{
					string decorated;
					IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(View.Context);
					if (!AdsiHelper.IsSendSmsSupported(View.TargetObject.AdmObject, service, out decorated))
					{
						View.SmsVerificationCodePanel.Visible = false;
					}
				}
				else
				{
					View.SmsVerificationCodePanel.Visible = false;
				}
			}
			else
			{
				View.SmsVerificationCodePanel.Visible = false;
			}
		}

		private void ResetToDefaults(bool resetAllControls)
		{
			if (resetAllControls)
			{
				// An empty or null default leaves the password as an empty string.
				if (!string.IsNullOrEmpty(View.PasswordDefaultValue))
				{
					View.Password = View.PasswordDefaultValue;
				}
				else
				{
					View.Password = string.Empty;
				}
			}

			// The template and input type exist only in multi-object mode. With no configured
			// input type, it defaults to typing an exact password.
			if (View.Mode == ResetPasswordControlMode.MultipleObjects)
			{
				if (resetAllControls)
				{
					if (!string.IsNullOrEmpty(View.PasswordTemplateDefaultValue))
					{
						View.PasswordTemplate = View.PasswordTemplateDefaultValue;
					}
					else
					{
						View.PasswordTemplate = string.Empty;
					}
				}

				if (resetAllControls)
				{
					if (View.PasswordInputTypeDefaultValue != null)
					{
						View.PasswordInputType = View.PasswordInputTypeDefaultValue.Value;
					}
					else
					{
						View.PasswordInputType = ResetPasswordInputType.TypeExactPassword;
					}
				}
			}

			// A checkbox is reset on a full reset, or when it is disabled or hidden, because the
			// user could not have changed it then. A null default leaves its current state
			// unchanged.
			if (resetAllControls ||
				!View.PasswordMustBeChangedCheckBox.Enabled || !View.PasswordMustBeChangedCheckBox.Visible)
			{
				if (View.PasswordMustBeChangedDefaultValue != null)
				{
					View.PasswordMustBeChangedCheckBox.Checked = View.PasswordMustBeChangedDefaultValue.Value;
				}
			}

			if (resetAllControls ||
				!View.PasswordCantBeChangedCheckBox.Enabled || !View.PasswordCantBeChangedCheckBox.Visible)
			{
				if (View.PasswordCantBeChangedDefaultValue != null)
				{
					View.PasswordCantBeChangedCheckBox.Checked = View.PasswordCantBeChangedDefaultValue.Value;
				}
			}

			if (resetAllControls ||
				!View.PasswordNeverExpiresCheckBox.Enabled || !View.PasswordNeverExpiresCheckBox.Visible)
			{
				if (View.PasswordNeverExpiresDefaultValue != null)
				{
					View.PasswordNeverExpiresCheckBox.Checked = View.PasswordNeverExpiresDefaultValue.Value;
				}
			}

			// Unlock starts checked only if the account is locked and lockoutTime may be modified.
			// Without a target object it starts unchecked.
			if (resetAllControls && View.UnlockAccountPanel.Visible)
			{
				if (View.TargetObject != null)
				{
					View.UnlockAccountCheckBox.Checked = IsTargetObjectAccountLocked() && IsUnlockAccountOperationAllowed();
				}
				else
				{
					View.UnlockAccountCheckBox.Checked = false;
				}
			}
		}

		private bool IsTargetObjectAccountLocked()
		{
			// Computed at most once per presenter instance; later calls return the cached value.
			if (!isTargetObjectAccountLocked.HasValue)
			{
				if (View.TargetObject.Contains("msDS-User-Account-Control-Computed"))
				{
					int value =
						View.TargetObject.GetPropertyValue<int>("msDS-User-Account-Control-Computed");
					// Bit 0x10 set is taken as locked. Example: a value of 0x12 gives true, and
					// 0x2 gives false.
					isTargetObjectAccountLocked = (value & 0x10) != 0;
				}
				else
				{
					// This fallback is used when the computed property is absent. Any exception
					// while reading IsAccountLocked, including from a failed cast leaving adObject
					// null, caches false.
					var adObject = View.TargetObject.AdmObject as IADsUser;

					try
					{
						isTargetObjectAccountLocked = adObject.IsAccountLocked;
					}
					catch (Exception)
					{
						isTargetObjectAccountLocked = false;
					}
				}
			}
			return isTargetObjectAccountLocked.Value;
		}

		private bool IsUnlockAccountOperationAllowed()
		{
			// Unlocking is allowed only when the target's lockoutTime property can be modified.
			return View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("lockoutTime");
		}

		#endregion // Inner implementation

		#region Events

		private void View_Load(object sender, EventArgs eventArgs)
		{
			// Delegates to the Load-stage path, which acts only after the first setup is done.
			LoadView();
		}

		private void View_PreRender(object sender, EventArgs eventArgs)
		{
			// Delegates to the PreRender path, which performs the first full setup.
			PreRenderView();
		}

		#endregion // Events
	}

}
