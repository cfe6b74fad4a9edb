using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ResetPassword
{
	/// <summary>
	/// Represents element ResetPasswordParameters of Daldalio.Adaxes.Web.ObjectControlDesigner.config.
	/// </summary>
	public class ResetPasswordParametersElement : ConfigurationElement, IEquatable<ResetPasswordParametersElement>
	{
		/// <summary>
		/// Equality is the template plus the twelve booleans folded into one flag mask. A boolean
		/// left out of GetFlagOptions is ignored by Equals, GetHashCode and CopyTo alike.
		/// </summary>
		public bool Equals(ResetPasswordParametersElement other)
		{
			if (other == null)
			{
				return false;
			}

			if (this == other)
			{
				return true;
			}

			if (this.DefaultTemplate != other.DefaultTemplate)
			{
				return false;
			}

			var options = this.GetFlagOptions();
			var otherOptions = other.GetFlagOptions();
			if (options != otherOptions)
			{
				return false;
			}

			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return Equals((ResetPasswordParametersElement)obj);
		}

		public override int GetHashCode()
		{
			// A null template is hashed as an empty string, and the flag mask adds its own hash.
			return (DefaultTemplate ?? "").GetHashCode() ^ GetFlagOptions().GetHashCode();
		}

		#region ConfigurationProperty

		/// <summary>
		/// Gets or sets the value defines reset password template.
		/// </summary>
		[ConfigurationProperty("defaultTemplate", DefaultValue = "")]
		public string DefaultTemplate
		{
			get
			{
				return (string)this["defaultTemplate"];
			}

			set
			{
				this["defaultTemplate"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether password is readonly.
		/// </summary>
		[ConfigurationProperty("isPasswordReadOnly", DefaultValue = false)]
		public bool IsPasswordReadOnly
		{
			get
			{
				return (bool)this["isPasswordReadOnly"];
			}

			set
			{
				this["isPasswordReadOnly"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Generate" link is shown in UI.
		/// </summary>
		[ConfigurationProperty("isGenerateLinkVisible", DefaultValue = true)]
		public bool IsGenerateLinkVisible
		{
			get
			{
				return (bool)this["isGenerateLinkVisible"];
			}

			set
			{
				this["isGenerateLinkVisible"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Spellout" link is shown in UI.
		/// </summary>
		[ConfigurationProperty("isSpelloutLinkVisible", DefaultValue = true)]
		public bool IsSpelloutLinkVisible
		{
			get
			{
				return (bool)this["isSpelloutLinkVisible"];
			}

			set
			{
				this["isSpelloutLinkVisible"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "View password policy" link is shown in UI.
		/// </summary>
		[ConfigurationProperty("isViewPasswordPolicyLinkVisible", DefaultValue = true)]
		public bool IsViewPasswordPolicyLinkVisible
		{
			get
			{
				return (bool)this["isViewPasswordPolicyLinkVisible"];
			}

			set
			{
				this["isViewPasswordPolicyLinkVisible"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Must change password at next logon" option must be checked by default.
		/// </summary>
		[ConfigurationProperty("mustChangePasswordAtNextLogonDefaultValue", DefaultValue = true)]
		public bool MustChangePasswordAtNextLogonDefaultValue
		{
			get
			{
				return (bool)this["mustChangePasswordAtNextLogonDefaultValue"];
			}

			set
			{
				this["mustChangePasswordAtNextLogonDefaultValue"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Cannot change password" option must be checked by default.
		/// </summary>
		[ConfigurationProperty("cannotChangePasswordDefaultValue", DefaultValue = false)]
		public bool CannotChangePasswordDefaultValue
		{
			get
			{
				return (bool)this["cannotChangePasswordDefaultValue"];
			}

			set
			{
				this["cannotChangePasswordDefaultValue"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Password never expires" option must be checked by default.
		/// </summary>
		[ConfigurationProperty("passwordNeverExpiresDefaultValue", DefaultValue = false)]
		public bool PasswordNeverExpiresDefaultValue
		{
			get
			{
				return (bool)this["passwordNeverExpiresDefaultValue"];
			}

			set
			{
				this["passwordNeverExpiresDefaultValue"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether controls are shown for "Account Options" group of options.
		/// </summary>
		[ConfigurationProperty("areAccountOptionsVisible", DefaultValue = true)]
		public bool AreAccountOptionsVisible
		{
			get
			{
				return (bool)this["areAccountOptionsVisible"];
			}

			set
			{
				this["areAccountOptionsVisible"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether controls must be enabled for "Account Options" group of options.
		/// </summary>
		[ConfigurationProperty("areAccountOptionsReadonly", DefaultValue = false)]
		public bool AreAccountOptionsReadonly
		{
			get
			{
				return (bool)this["areAccountOptionsReadonly"];
			}

			set
			{
				this["areAccountOptionsReadonly"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Unlock account" option is enabled.
		/// </summary>
		[ConfigurationProperty("isUnlockAccountEnabled", DefaultValue = true)]
		public bool IsUnlockAccountEnabled
		{
			get
			{
				return (bool)this["isUnlockAccountEnabled"];
			}

			set
			{
				this["isUnlockAccountEnabled"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether "Send SMS verification" option is enabled.
		/// </summary>
		[ConfigurationProperty("isSendSmsVerificationEnabled", DefaultValue = true)]
		public bool IsSendSmsVerificationEnabled
		{
			get
			{
				return (bool)this["isSendSmsVerificationEnabled"];
			}

			set
			{
				this["isSendSmsVerificationEnabled"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value defines whether settings to load account options (this.isMustChange, this.isCannotChange, this.passwordNeverExpires, this.unlockAccount) for single user or not.
		/// </summary>
		[ConfigurationProperty("loadAccountOptionsForSingleUser", DefaultValue = true)]
		public bool LoadAccountOptionsForSingleUser
		{
			get
			{
				return (bool)this["loadAccountOptionsForSingleUser"];
			}

			set
			{
				this["loadAccountOptionsForSingleUser"] = value;
			}
		}
		#endregion

		#region PropertyAccessors

		/// <summary>
		/// Packs every boolean into one mask. With no attributes set, the defaults give Generate,
		/// Spellout, ViewPasswordPolicy, MustChangePasswordAtNextLogon, OptionsVisible,
		/// DefaultOptionsForSingleUser, UnlockAccount and SendSMSVerification set, and the rest
		/// clear.
		/// </summary>
		public ResetPasswordConfigurationOptions GetFlagOptions()
		{
			var result = ResetPasswordConfigurationOptions.None;
			// Each call forces its bits either on or off. If two members share bits, the later
			// call decides them, so the order of these calls matters. IsPasswordReadOnly is stored
			// under DefaultTemplateReadonly.
			Set(ref result, ResetPasswordConfigurationOptions.DefaultTemplateReadonly, IsPasswordReadOnly);
			Set(ref result, ResetPasswordConfigurationOptions.Generate, IsGenerateLinkVisible);
			Set(ref result, ResetPasswordConfigurationOptions.Spellout, IsSpelloutLinkVisible);
			Set(ref result, ResetPasswordConfigurationOptions.ViewPasswordPolicy, IsViewPasswordPolicyLinkVisible);
			Set(ref result, ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon, MustChangePasswordAtNextLogonDefaultValue);
			Set(ref result, ResetPasswordConfigurationOptions.CannotChangePassword, CannotChangePasswordDefaultValue);
			Set(ref result, ResetPasswordConfigurationOptions.PasswordNeverExpires, PasswordNeverExpiresDefaultValue);
			Set(ref result, ResetPasswordConfigurationOptions.OptionsVisible, AreAccountOptionsVisible);
			Set(ref result, ResetPasswordConfigurationOptions.OptionsReadonly, AreAccountOptionsReadonly);
			Set(ref result, ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser, LoadAccountOptionsForSingleUser);
			Set(ref result, ResetPasswordConfigurationOptions.UnlockAccount, IsUnlockAccountEnabled);
			Set(ref result, ResetPasswordConfigurationOptions.SendSMSVerification, IsSendSmsVerificationEnabled);
			return result;
		}

		/// <summary>
		/// Sets the option's bits when needSet is true and clears them otherwise. All other bits
		/// stay as they were.
		/// </summary>
		private static void Set(ref ResetPasswordConfigurationOptions options, ResetPasswordConfigurationOptions option, bool needSet)
		{
			if (needSet)
			{
				options |= option;
			}
			else
			{
				options &= ~option;
			}
		}

		/// <summary>
		/// Assigns every boolean from the mask, including the false ones. A missing bit therefore
		/// overrides a default of true, and passing None turns all twelve off.
		/// </summary>
		public void SetFlagOptions(ResetPasswordConfigurationOptions value)
		{
			// The bit for this property is named DefaultTemplateReadonly in the mask.
			IsPasswordReadOnly = value.Has(ResetPasswordConfigurationOptions.DefaultTemplateReadonly);
			IsGenerateLinkVisible = value.Has(ResetPasswordConfigurationOptions.Generate);
			IsSpelloutLinkVisible = value.Has(ResetPasswordConfigurationOptions.Spellout);
			IsViewPasswordPolicyLinkVisible = value.Has(ResetPasswordConfigurationOptions.ViewPasswordPolicy);
			MustChangePasswordAtNextLogonDefaultValue = value.Has(ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon);
			CannotChangePasswordDefaultValue = value.Has(ResetPasswordConfigurationOptions.CannotChangePassword);
			PasswordNeverExpiresDefaultValue = value.Has(ResetPasswordConfigurationOptions.PasswordNeverExpires);
			AreAccountOptionsVisible = value.Has(ResetPasswordConfigurationOptions.OptionsVisible);
			AreAccountOptionsReadonly = value.Has(ResetPasswordConfigurationOptions.OptionsReadonly);
			LoadAccountOptionsForSingleUser = value.Has(ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser);
			IsUnlockAccountEnabled = value.Has(ResetPasswordConfigurationOptions.UnlockAccount);
			IsSendSmsVerificationEnabled = value.Has(ResetPasswordConfigurationOptions.SendSMSVerification);
		}
		#endregion

		/// <summary>
		/// Copies the template directly and everything else through the flag mask. Only properties
		/// mapped in both GetFlagOptions and SetFlagOptions reach dst. Throws when dst is null.
		/// </summary>
		public void CopyTo(ResetPasswordParametersElement dst)
		{
			if (dst == null)
			{
				throw new ArgumentNullException("dst");
			}

			dst.DefaultTemplate = DefaultTemplate;
			var flagOptions = GetFlagOptions();
			dst.SetFlagOptions(flagOptions);
		}
	}
}
