/*
 * Holds reset-password dialog settings read from configuration: a default template name plus
 * twelve boolean switches for links, account options and their default values. GetFlagOptions
 * packs the switches into one ResetPasswordConfigurationOptions value, and SetFlagOptions unpacks
 * such a value back into the switches. Equality, hashing and copying all go through that packed
 * form, so CopyTo copies the template and then every switch in one step.
 */
using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Configuration.ResetPassword
{
    public class ResetPasswordParametersElement: ConfigurationElement,
		IEquatable<ResetPasswordParametersElement>
    {
        #region IEquatable<ResetPasswordParametersElement> Implement
        /// <summary>
        /// Two instances are equal when the template strings match and the packed flags match;
        /// comparing the flags covers all twelve switches at once.
        /// </summary>
        public bool Equals(ResetPasswordParametersElement other)
        {
            if(ReferenceEquals(null,other))
            {
                return false;
            }
            if(ReferenceEquals(this, other))
            {
                return true;
            }
            // Templates are compared as strings by value and case-sensitively.
            if(DefaultTemplate != other.DefaultTemplate)
            {
                return false;
            }
			var thisFlags = GetFlagOptions();
			var otherFlags = other.GetFlagOptions();
			if (thisFlags != otherFlags)
            {
                return false;
            }
            return true;
        }

        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the same runtime type, so a ResetPasswordHomeActionParametersElement equals
            // only another of that type. Even then, its UseDefault value is not part of the
            // comparison.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((ResetPasswordParametersElement)obj);
        }

        public override int GetHashCode()
        {
			// XORs the template hash, with null treated as "", with the hash of the packed flags.
			var result = (DefaultTemplate ?? "").GetHashCode()
				^ GetFlagOptions().GetHashCode();
            return result;
        }
        #endregion

        #region Properties
        [ConfigurationProperty("defaultTemplate", DefaultValue = "")]
        public String DefaultTemplate
		{
			get
            {
                return (String)base["defaultTemplate"];
            }
            set
            {
                base["defaultTemplate"] = value;
            }
        }

		/// <summary>
		/// Maps to the DefaultTemplateReadonly flag in the packed options.
		/// </summary>
		[ConfigurationProperty("isPasswordReadOnly", DefaultValue = false)]
        public Boolean IsPasswordReadOnly
        {
            get
            {
                return (Boolean)base["isPasswordReadOnly"];
            }
            set
            {
                base["isPasswordReadOnly"] = value;
            }
        }

        /// <summary>
        /// Maps to the Generate flag.
        /// </summary>
        [ConfigurationProperty("isGenerateLinkVisible", DefaultValue = true)]
        public Boolean IsGenerateLinkVisible
        {
            get
            {
                return (Boolean)base["isGenerateLinkVisible"];
            }
            set
            {
                base["isGenerateLinkVisible"] = value;
            }
        }

        [ConfigurationProperty("isSpelloutLinkVisible", DefaultValue = true)]
        public Boolean IsSpelloutLinkVisible
        {
            get
            {
                return (Boolean)base["isSpelloutLinkVisible"];
            }
            set
            {
                base["isSpelloutLinkVisible"] = value;
            }
        }

        [ConfigurationProperty("isViewPasswordPolicyLinkVisible", DefaultValue = true)]
        public Boolean IsViewPasswordPolicyLinkVisible
        {
            get
            {
                return (Boolean)base["isViewPasswordPolicyLinkVisible"];
            }
            set
            {
                base["isViewPasswordPolicyLinkVisible"] = value;
            }
        }

        /// <summary>
        /// Maps to the MustChangePasswordAtNextLogon flag.
        /// </summary>
        [ConfigurationProperty("mustChangePasswordAtNextLogonDefaultValue", DefaultValue = true)]
        public Boolean MustChangePasswordAtNextLogonDefaultValue
        {
            get
            {
                return (Boolean)base["mustChangePasswordAtNextLogonDefaultValue"];
            }
            set
            {
                base["mustChangePasswordAtNextLogonDefaultValue"] = value;
            }
        }

        [ConfigurationProperty("cannotChangePasswordDefaultValue", DefaultValue = false)]
        public Boolean CannotChangePasswordDefaultValue
        {
            get
            {
                return (Boolean)base["cannotChangePasswordDefaultValue"];
            }
            set
            {
                base["cannotChangePasswordDefaultValue"] = value;
            }
        }

        [ConfigurationProperty("passwordNeverExpiresDefaultValue", DefaultValue = false)]
        public Boolean PasswordNeverExpiresDefaultValue
        {
            get
            {
                return (Boolean)base["passwordNeverExpiresDefaultValue"];
            }
            set
            {
                base["passwordNeverExpiresDefaultValue"] = value;
            }
        }

        /// <summary>
        /// Maps to the OptionsVisible flag.
        /// </summary>
        [ConfigurationProperty("areAccountOptionsVisible", DefaultValue = true)]
        public Boolean AreAccountOptionsVisible
        {
            get
            {
                return (Boolean)base["areAccountOptionsVisible"];
            }
            set
            {
                base["areAccountOptionsVisible"] = value;
            }
        }

        [ConfigurationProperty("areAccountOptionsReadonly", DefaultValue = false)]
        public Boolean AreAccountOptionsReadonly
        {
            get
            {
                return (Boolean)base["areAccountOptionsReadonly"];
            }
            set
            {
                base["areAccountOptionsReadonly"] = value;
            }
        }

        [ConfigurationProperty("isUnlockAccountEnabled", DefaultValue = true)]
        public Boolean IsUnlockAccountEnabled
        {
            get
            {
                return (Boolean)base["isUnlockAccountEnabled"];
            }
            set
            {
                base["isUnlockAccountEnabled"] = value;
            }
        }

        [ConfigurationProperty("isSendSmsVerificationEnabled", DefaultValue = true)]
        public Boolean IsSendSmsVerificationEnabled
        {
            get
            {
                return (Boolean)base["isSendSmsVerificationEnabled"];
            }
            set
            {
                base["isSendSmsVerificationEnabled"] = value;
            }
        }

        /// <summary>
        /// Maps to the DefaultOptionsForSingleUser flag.
        /// </summary>
        [ConfigurationProperty("loadAccountOptionsForSingleUser", DefaultValue = true)]
        public Boolean LoadAccountOptionsForSingleUser
        {
            get
            {
                return (Boolean)base["loadAccountOptionsForSingleUser"];
            }
            set
            {
                base["loadAccountOptionsForSingleUser"] = value;
            }
        }

		
		#endregion

		/// <summary>
		/// Starts from None and applies each switch through Set in turn. With all declared
		/// defaults, Generate, Spellout, ViewPasswordPolicy, MustChangePasswordAtNextLogon,
		/// OptionsVisible, DefaultOptionsForSingleUser, UnlockAccount and SendSMSVerification end
		/// up set. DefaultTemplateReadonly, CannotChangePassword, PasswordNeverExpires and
		/// OptionsReadonly stay clear.
		/// </summary>
		public ResetPasswordConfigurationOptions GetFlagOptions()
		{
			var options = ResetPasswordConfigurationOptions.None;
			
			Set(ref options, ResetPasswordConfigurationOptions.DefaultTemplateReadonly, IsPasswordReadOnly);
			Set(ref options, ResetPasswordConfigurationOptions.Generate, IsGenerateLinkVisible);
			Set(ref options, ResetPasswordConfigurationOptions.Spellout, IsSpelloutLinkVisible);
			Set(ref options, ResetPasswordConfigurationOptions.ViewPasswordPolicy, IsViewPasswordPolicyLinkVisible);
			Set(ref options, ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon, MustChangePasswordAtNextLogonDefaultValue);
			Set(ref options, ResetPasswordConfigurationOptions.CannotChangePassword, CannotChangePasswordDefaultValue);
			Set(ref options, ResetPasswordConfigurationOptions.PasswordNeverExpires, PasswordNeverExpiresDefaultValue);
			Set(ref options, ResetPasswordConfigurationOptions.OptionsVisible, AreAccountOptionsVisible);
			Set(ref options, ResetPasswordConfigurationOptions.OptionsReadonly, AreAccountOptionsReadonly);
			Set(ref options, ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser, LoadAccountOptionsForSingleUser);
			Set(ref options, ResetPasswordConfigurationOptions.UnlockAccount, IsUnlockAccountEnabled);
			Set(ref options, ResetPasswordConfigurationOptions.SendSMSVerification, IsSendSmsVerificationEnabled);

			return options;
		}

		/// <summary>
		/// Sets the option's bits with OR when needSet is true and clears them with AND NOT
		/// otherwise, leaving all other bits as they were.
		/// </summary>
		private static void Set(ref ResetPasswordConfigurationOptions options,
			ResetPasswordConfigurationOptions option, bool needSet)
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
		/// Reverses GetFlagOptions: each switch becomes true when Has reports its flag in value,
		/// and false otherwise. Every switch is overwritten, not only those whose flag is present.
		/// </summary>
		public void SetFlagOptions(ResetPasswordConfigurationOptions value)
		{
			IsPasswordReadOnly = value.Has(ResetPasswordConfigurationOptions.DefaultTemplateReadonly);
			IsGenerateLinkVisible = value.Has( ResetPasswordConfigurationOptions.Generate);
			IsSpelloutLinkVisible = value.Has( ResetPasswordConfigurationOptions.Spellout);
			IsViewPasswordPolicyLinkVisible = value .Has( ResetPasswordConfigurationOptions.ViewPasswordPolicy);
			MustChangePasswordAtNextLogonDefaultValue = value .Has( ResetPasswordConfigurationOptions.MustChangePasswordAtNextLogon);
			CannotChangePasswordDefaultValue = value .Has( ResetPasswordConfigurationOptions.CannotChangePassword);
			PasswordNeverExpiresDefaultValue = value .Has( ResetPasswordConfigurationOptions.PasswordNeverExpires);
			AreAccountOptionsVisible = value.Has( ResetPasswordConfigurationOptions.OptionsVisible);
			AreAccountOptionsReadonly = value.Has( ResetPasswordConfigurationOptions.OptionsReadonly);
			LoadAccountOptionsForSingleUser = value.Has( ResetPasswordConfigurationOptions.DefaultOptionsForSingleUser);
			IsUnlockAccountEnabled = value.Has( ResetPasswordConfigurationOptions.UnlockAccount);
			IsSendSmsVerificationEnabled = value.Has( ResetPasswordConfigurationOptions.SendSMSVerification);
		}

		/// <summary>
		/// Copies through the packed form: the template first, then all switches via SetFlagOptions
		/// on dst. A null dst throws ArgumentNullException.
		/// </summary>
		public void CopyTo(ResetPasswordParametersElement dst)
    	{
			if(dst == null)
			{
				throw new ArgumentNullException("dst");
			}
    		dst.DefaultTemplate = DefaultTemplate;
    		var options = GetFlagOptions();
    		dst.SetFlagOptions(options); 
    	}
    }
}
