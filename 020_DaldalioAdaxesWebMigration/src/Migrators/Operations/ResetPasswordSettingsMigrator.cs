/*
 * Copies a legacy reset-password parameters element onto a web UI reset-password settings object,
 * and can also reset that object to fixed defaults. MigrateCore expects a
 * ResetPasswordParametersElement as its source and copies one property at a time, each inside a
 * SectionMark named after the target property. The account-option values go to the nested
 * AllPasswordOptions object. SetDefaultsCore writes a full set of defaults, including properties
 * that migration never touches. Both overrides work on the single target object passed to the
 * constructor.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ResetPassword;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class ResetPasswordSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Settings object that both overrides write to; it is set once in the constructor and is
        /// never null.
        /// </summary>
        private IAdmWebUIResetPasswordSettings target;

        public ResetPasswordSettingsMigrator(IAdmWebUIResetPasswordSettings target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException when source is some other type; a null source
            // passes the cast and then fails at the first property read.
            ResetPasswordParametersElement legacyParametersElement = (ResetPasswordParametersElement)source;

            // Each copy has its own using block, so the SectionMark for that property name is
            // disposed as soon as the assignment ends, even if the assignment throws.
            using (new SectionMark(nameof(target.DefaultTemplate)))
            {
                target.DefaultTemplate = legacyParametersElement.DefaultTemplate;
            }

            using (new SectionMark(nameof(target.IsPasswordReadOnly)))
            {
                target.IsPasswordReadOnly = legacyParametersElement.IsPasswordReadOnly;
            }

            using (new SectionMark(nameof(target.IsGenerateLinkVisible)))
            {
                target.IsGenerateLinkVisible = legacyParametersElement.IsGenerateLinkVisible;
            }

            using (new SectionMark(nameof(target.IsSpelloutLinkVisible)))
            {
                target.IsSpelloutLinkVisible = legacyParametersElement.IsSpelloutLinkVisible;
            }

            using (new SectionMark(nameof(target.IsViewPasswordPolicyLinkVisible)))
            {
                target.IsViewPasswordPolicyLinkVisible = legacyParametersElement.IsViewPasswordPolicyLinkVisible;
            }

            using (new SectionMark(nameof(target.IsUnlockAccountEnabled)))
            {
                target.IsUnlockAccountEnabled = legacyParametersElement.IsUnlockAccountEnabled;
            }

            using (new SectionMark(nameof(target.IsSendSmsVerificationEnabled)))
            {
                target.IsSendSmsVerificationEnabled = legacyParametersElement.IsSendSmsVerificationEnabled;
            }

            using (new SectionMark(nameof(target.AllPasswordOptions)))
            {
                // This local shadows the field, so inside this block target is the nested
                // AllPasswordOptions object and nameof gives its property names; the outer
                // settings object is reachable only as this.target.
                IAdmWebUIAllPasswordOptions target = this.target.AllPasswordOptions;

                using (new SectionMark(nameof(target.MustChangePasswordAtNextLogonDefaultValue)))
                {
                    target.MustChangePasswordAtNextLogonDefaultValue = legacyParametersElement.MustChangePasswordAtNextLogonDefaultValue;
                }

                using (new SectionMark(nameof(target.CannotChangePasswordDefaultValue)))
                {
                    target.CannotChangePasswordDefaultValue = legacyParametersElement.CannotChangePasswordDefaultValue;
                }

                using (new SectionMark(nameof(target.PasswordNeverExpiresDefaultValue)))
                {
                    target.PasswordNeverExpiresDefaultValue = legacyParametersElement.PasswordNeverExpiresDefaultValue;
                }

                // The names differ here: IsReadOnly takes AreAccountOptionsReadonly, and below
                // IsVisible takes AreAccountOptionsVisible.
                using (new SectionMark(nameof(target.IsReadOnly)))
                {
                    target.IsReadOnly = legacyParametersElement.AreAccountOptionsReadonly;
                }

                using (new SectionMark(nameof(target.IsVisible)))
                {
                    target.IsVisible = legacyParametersElement.AreAccountOptionsVisible;
                }

                using (new SectionMark(nameof(target.LoadAccountOptionsForSingleUser)))
                {
                    target.LoadAccountOptionsForSingleUser = legacyParametersElement.LoadAccountOptionsForSingleUser;
                }
            }
        }

        /// <summary>
        /// MigrateCore never writes IsModifyAccountOptionsEnabled, Mode or
        /// MustChangePasswordOptions, so the values set here are the only ones this class gives
        /// them.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            target.DefaultTemplate = string.Empty;
            target.IsPasswordReadOnly = false;
            target.IsGenerateLinkVisible = true;
            target.IsSpelloutLinkVisible = true;
            target.IsViewPasswordPolicyLinkVisible = true;
            target.IsUnlockAccountEnabled = true;
            target.IsSendSmsVerificationEnabled = true;
            target.IsModifyAccountOptionsEnabled = true;
            target.Mode = ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM.admResetPasswordOpsModeAuto;

            target.MustChangePasswordOptions.IsVisible = true;
            target.MustChangePasswordOptions.IsReadOnly = false;
            target.MustChangePasswordOptions.MustChangePasswordAtNextLogonDefaultValue = true;

            // AllPasswordOptions and MustChangePasswordOptions both default
            // MustChangePasswordAtNextLogonDefaultValue to true, but only AllPasswordOptions
            // receives legacy values during migration.
            target.AllPasswordOptions.IsVisible = true;
            target.AllPasswordOptions.IsReadOnly = false;
            target.AllPasswordOptions.MustChangePasswordAtNextLogonDefaultValue = true;
            target.AllPasswordOptions.PasswordNeverExpiresDefaultValue = false;
            target.AllPasswordOptions.CannotChangePasswordDefaultValue = false;
            target.AllPasswordOptions.LoadAccountOptionsForSingleUser = true;
        }
    }
}
