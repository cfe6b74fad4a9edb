using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    /// <summary>
    /// Configuration of the Reset Password dialog.
    /// </summary>
    [Serializable]
    public class ResetPasswordSettings
    {
        #region Fields

        private readonly string defaultTemplate;

        private readonly bool isPasswordReadOnly;

        private readonly bool isGenerateLinkVisible;

        private readonly bool isSpelloutLinkVisible;

        private readonly bool isViewPasswordPolicyLinkVisible;

        private readonly bool isUnlockAccountEnabled;

        private readonly bool isSendSmsVerificationEnabled;

        /// <summary>
        /// The operating mode is kept as given, with no range check on the enum value.
        /// </summary>
        private readonly ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM mode;

        private readonly bool isModifyAccountOptionsEnabled;

        private readonly MustChangePasswordOptions mustChangePasswordOptions;

        private readonly AllPasswordOptions allPasswordOptions;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an instance of the Reset Password dialog configuration.
        /// </summary>
        /// <param name="defaultTemplate">Default password template.</param>
        /// <param name="isPasswordReadOnly">Is password read-only.</param>
        /// <param name="isGenerateLinkVisible">Is generate link visible.</param>
        /// <param name="isSpelloutLinkVisible">Is password spellout link visible.</param>
        /// <param name="isViewPasswordPolicyLinkVisible">Is view effective password policy link visible.</param>
        /// <param name="isUnlockAccountEnabled">Is unlock account enabled.</param>
        /// <param name="isSendSmsVerificationEnabled">Is send SMS verification enabled.</param>
        /// <param name="mode">Operating mode.</param>
        /// <param name="isModifyAccountOptionsEnabled">Is modifying account options enabled.</param>
        /// <param name="mustChangePasswordOptions">Options of the Must Change Password property.</param>
        /// <param name="allPasswordOptions">Options of the Password Never Expires property.</param>
        public ResetPasswordSettings(
            string defaultTemplate,
            bool isPasswordReadOnly,
            bool isGenerateLinkVisible,
            bool isSpelloutLinkVisible,
            bool isViewPasswordPolicyLinkVisible,
            bool isUnlockAccountEnabled,
            bool isSendSmsVerificationEnabled,
            ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM mode,
            bool isModifyAccountOptionsEnabled,
            MustChangePasswordOptions mustChangePasswordOptions,
            AllPasswordOptions allPasswordOptions)
        {
            // Both option objects are required; the other arguments, including the template, may
            // be null or default.
            if (mustChangePasswordOptions == null)
            {
                throw new ArgumentNullException("mustChangePasswordOptions");
            }

            if (allPasswordOptions == null)
            {
                throw new ArgumentNullException("allPasswordOptions");
            }

            // Assigned in a different order from the parameter list; the order has no effect
            // because each is a plain field copy.
            this.defaultTemplate = defaultTemplate;
            this.isGenerateLinkVisible = isGenerateLinkVisible;
            this.isPasswordReadOnly = isPasswordReadOnly;
            this.isSendSmsVerificationEnabled = isSendSmsVerificationEnabled;
            this.isSpelloutLinkVisible = isSpelloutLinkVisible;
            this.isUnlockAccountEnabled = isUnlockAccountEnabled;
            this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
            this.mode = mode;
            this.isModifyAccountOptionsEnabled = isModifyAccountOptionsEnabled;
            this.mustChangePasswordOptions = mustChangePasswordOptions;
            this.allPasswordOptions = allPasswordOptions;
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Default password template.
        /// </summary>
        public string DefaultTemplate
        {
            get { return defaultTemplate; }
        }

        /// <summary>
        /// Is password read-only.
        /// </summary>
        public bool IsPasswordReadOnly
        {
            get { return isPasswordReadOnly; }
        }

        /// <summary>
        /// Is generate link visible.
        /// </summary>
        public bool IsGenerateLinkVisible
        {
            get { return isGenerateLinkVisible; }
        }

        /// <summary>
        /// Is password spellout link visible.
        /// </summary>
        public bool IsSpelloutLinkVisible
        {
            get { return isSpelloutLinkVisible; }
        }

        /// <summary>
        /// Is view effective password policy link visible.
        /// </summary>
        public bool IsViewPasswordPolicyLinkVisible
        {
            get { return isViewPasswordPolicyLinkVisible; }
        }

        /// <summary>
        /// Is unlock account enabled.
        /// </summary>
        public bool IsUnlockAccountEnabled
        {
            get { return isUnlockAccountEnabled; }
        }

        /// <summary>
        /// Is send SMS verification enabled.
        /// </summary>
        public bool IsSendSmsVerificationEnabled
        {
            get { return isSendSmsVerificationEnabled; }
        }

        /// <summary>
        /// Is modifying account options enabled.
        /// </summary>
        public bool IsModifyAccountOptionsEnabled
        {
            get { return isModifyAccountOptionsEnabled; }
        }

        /// <summary>
        /// Operating mode.
        /// </summary>
        public ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM Mode
        {
            get { return mode; }
        }

        /// <summary>
        /// Must Change Password properties configurations.
        /// </summary>
        public MustChangePasswordOptions MustChangePasswordOptions
        {
            get { return mustChangePasswordOptions; }
        }

        /// <summary>
        /// Password Never Expires options configurations.
        /// </summary>
        public AllPasswordOptions AllPasswordOptions
        {
            get { return allPasswordOptions; }
        }

        #endregion //Properties

        /// <summary>
        /// Returns copy of class instance with <see cref="IsUnlockAccountEnabled"/> property set to false.
        /// </summary>
        /// <returns>Copy of class instance with disabled unlock account.</returns>
        public ResetPasswordSettings DisableUnlockAccount()
        {
            // A new instance is returned because every field is readonly; only the unlock flag
            // changes, in the sixth position of the argument list.
            return new ResetPasswordSettings(
                defaultTemplate,
                isPasswordReadOnly, isGenerateLinkVisible, isSpelloutLinkVisible, isViewPasswordPolicyLinkVisible, false,
                isSendSmsVerificationEnabled,
                mode, isModifyAccountOptionsEnabled, mustChangePasswordOptions, allPasswordOptions);
        }

        /// <summary>
        /// Returns copy of class instance with <see cref="IsSendSmsVerificationEnabled"/> property set to false.
        /// </summary>
        /// <returns>Copy of class instance with disabled SMS verification.</returns>
        public ResetPasswordSettings DisableSendSmsVerification()
        {
            // Same copying rule as DisableUnlockAccount; only the SMS verification argument is
            // forced to false.
            return new ResetPasswordSettings(
                defaultTemplate,
                isPasswordReadOnly, isGenerateLinkVisible, isSpelloutLinkVisible, isViewPasswordPolicyLinkVisible,
                isUnlockAccountEnabled,
                false,
                mode, isModifyAccountOptionsEnabled, mustChangePasswordOptions, allPasswordOptions);
        }
    }
}
