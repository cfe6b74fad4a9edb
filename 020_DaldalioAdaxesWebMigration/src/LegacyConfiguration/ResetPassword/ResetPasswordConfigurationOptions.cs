using System;
using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ResetPassword
{
    /// <summary>
    ///   Contains bits that specify properties of a reset password task configuration.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    [Flags]
    public enum ResetPasswordConfigurationOptions
    {
        /// <summary>
        ///   No options are selected.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that the default options should be used.
        /// </summary>
        Default = Generate | Spellout | ViewPasswordPolicy | MustChangePasswordAtNextLogon | OptionsVisible,

        /// <summary>
        ///   Specifies that the password default template should be readonly and should not be displayed in the input text box.
        /// </summary>
        DefaultTemplateReadonly = 1,

        /// <summary>
        ///   Specifies that the generate link should be visible on the form.
        /// </summary>
        Generate = 2,

        /// <summary>
        ///   Specifies that the spellout link should be visible on the form.
        /// </summary>
        Spellout = 4,

        /// <summary>
        ///   Specifies that the view password policy link should be visible on the form.
        /// </summary>
        ViewPasswordPolicy = 8,

        /// <summary>
        ///   Specifies that the default value of the 'must change password at next logon' property should be true.
        /// </summary>
        MustChangePasswordAtNextLogon = 16,

        /// <summary>
        ///   Specifies that the default value of the 'user cannot change password' property should be true.
        /// </summary>
        CannotChangePassword = 32,

        /// <summary>
        ///   Specifies that the default value of the 'password never expires' property should be true.
        /// </summary>
        PasswordNeverExpires = 64,

        /// <summary>
        ///   Specifies that the account options should be shown on the form.
        /// </summary>
        OptionsVisible = 128,

        /// <summary>
        ///   Specifies that the account options should be readonly.
        /// </summary>
        OptionsReadonly = 256,

        /// <summary>
        ///   Specifies that the account options should be loaded from the directory for the single user.
        /// </summary>
        DefaultOptionsForSingleUser = 512,

        /// <summary>
        ///   Specifies that the unlock account link should be displayed.
        ///   Setting this bit will work correctly only if
        ///   the <see cref="WebInterfaceSection.ManageActiveDirectorySettings"/> / <see cref="LegacyConfiguration.ManageDirectory.ManageDirectorySettingsElement.EnableUnlockAccount" /> key
        ///   is set to <c>true</c>.
        /// </summary>
        UnlockAccount = 1024,

        /// <summary>
        ///   Specifies that the send password by SMS link should be displayed.
        /// </summary>
        SendSMSVerification = 2048
    }
}
