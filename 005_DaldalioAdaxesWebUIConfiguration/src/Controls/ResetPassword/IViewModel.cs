/*
 * Declares the ResetPassword view model: one default template string and thirteen get/set bool
 * flags. The flags cover the template's read-only state, password generation and policy display,
 * account options, option visibility, unlock and SMS verification.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword
{
    internal interface IViewModel
    {
        string DefaultTemplate { get; set; }

        bool DefaultTemplateReadonly { get; set; }

        bool DefaultTemplateReadonlyEnabled { get; set; }

        bool Generate { get; set; }

        bool Spellout { get; set; }

        bool ViewPasswordPolicy { get; set; }

        bool MustChangePasswordAtNextLogon { get; set; }

        bool CannotChangePassword { get; set; }

        bool PasswordNeverExpires { get; set; }

        bool OptionsVisible { get; set; }

        bool OptionsReadonly { get; set; }

        bool DefaultOptionsForSingleUser { get; set; }

        bool UnlockAccount { get; set; }

        bool SendSMSVerification { get; set; }
    }
}
