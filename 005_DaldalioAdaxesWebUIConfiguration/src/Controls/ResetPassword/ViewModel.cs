/*
 * Holds the state of a password reset settings control as fourteen bindable properties: one string
 * template and thirteen flags. Each setter passes its backing field by ref, the new value and a
 * prebuilt PropertyChangedEventArgs to the Set helper inherited from ViewModelBase, so every
 * property's change goes through one inherited path. The event args are built once in the static
 * constructor from lambdas that select IViewModel members, so renaming an interface member breaks
 * compilation here instead of leaving a stale name behind.
 */
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ResetPassword
{
    /// <summary>
    /// The class implements IViewModel implicitly, so each public property below is also the
    /// interface member that the static constructor's lambdas name.
    /// </summary>
    internal class ViewModel : WinForms.Common.MVP.ViewModelBase, IViewModel
    {
        /// <summary>
        /// Backing fields are written only through their property setters, so any change to one
        /// goes through Set with its matching args.
        /// </summary>
        private string defaultTemplate;
        private bool defaultTemplateReadonly;
        private bool defaultTemplateReadonlyEnabled;
        private bool generate;
        private bool spellout;
        private bool viewPasswordPolicy;
        private bool mustChangePasswordAtNextLogon;
        private bool cannotChangePassword;
        private bool passwordNeverExpires;
        private bool optionsVisible;
        private bool optionsReadonly;
        private bool defaultOptionsForSingleUser;
        private bool unlockAccount;
        private bool sendSmsVerification;

        /// <summary>
        /// There is one cached args instance per property; being static and readonly, they are
        /// shared by every instance and reused on every set instead of being allocated per change.
        /// </summary>
        private static readonly PropertyChangedEventArgs defaultTemplateChangedArgs;
        private static readonly PropertyChangedEventArgs defaultTemplateReadonlyChangedArgs;
        private static readonly PropertyChangedEventArgs defaultTemplateReadonlyEnabledChangedArgs;
        private static readonly PropertyChangedEventArgs generateChangedArgs;
        private static readonly PropertyChangedEventArgs spelloutChangedArgs;
        private static readonly PropertyChangedEventArgs viewPasswordPolicyChangedArgs;
        private static readonly PropertyChangedEventArgs mustChangePasswordAtNextLogonChangedArgs;
        private static readonly PropertyChangedEventArgs cannotChangePasswordChangedArgs;
        private static readonly PropertyChangedEventArgs passwordNeverExpiresChangedArgs;
        private static readonly PropertyChangedEventArgs optionsVisibleChangedArgs;
        private static readonly PropertyChangedEventArgs optionsReadonlyChangedArgs;
        private static readonly PropertyChangedEventArgs defaultOptionsForSingleUserChangedArgs;
        private static readonly PropertyChangedEventArgs unlockAccountChangedArgs;
        private static readonly PropertyChangedEventArgs sendSMSVerificationChangedArgs;

        /// <summary>
        /// Runs once before the type is first used, so all fourteen args exist before any setter
        /// can hand them to Set.
        /// </summary>
        static ViewModel()
        {
            defaultTemplateChangedArgs = CreateArgs<IViewModel>(m => m.DefaultTemplate);
            defaultTemplateReadonlyChangedArgs = CreateArgs<IViewModel>(m => m.DefaultTemplateReadonly);
            defaultTemplateReadonlyEnabledChangedArgs = CreateArgs<IViewModel>(m => m.DefaultTemplateReadonlyEnabled);
            generateChangedArgs = CreateArgs<IViewModel>(m => m.Generate);
            spelloutChangedArgs = CreateArgs<IViewModel>(m => m.Spellout);
            viewPasswordPolicyChangedArgs = CreateArgs<IViewModel>(m => m.ViewPasswordPolicy);
            mustChangePasswordAtNextLogonChangedArgs = CreateArgs<IViewModel>(m => m.MustChangePasswordAtNextLogon);
            cannotChangePasswordChangedArgs = CreateArgs<IViewModel>(m => m.CannotChangePassword);
            passwordNeverExpiresChangedArgs = CreateArgs<IViewModel>(m => m.PasswordNeverExpires);
            optionsVisibleChangedArgs = CreateArgs<IViewModel>(m => m.OptionsVisible);
            optionsReadonlyChangedArgs = CreateArgs<IViewModel>(m => m.OptionsReadonly);
            defaultOptionsForSingleUserChangedArgs = CreateArgs<IViewModel>(m => m.DefaultOptionsForSingleUser);
            unlockAccountChangedArgs = CreateArgs<IViewModel>(m => m.UnlockAccount);
            sendSMSVerificationChangedArgs = CreateArgs<IViewModel>(m => m.SendSMSVerification);
        }

        /// <summary>
        /// Has no initializer, so it reads null until something assigns it; the flags likewise
        /// start false.
        /// </summary>
        public string DefaultTemplate
        {
            get => this.defaultTemplate;
            // The field goes by ref so the inherited helper can update it itself; the cached args
            // are what it is given for the notification.
            set => this.Set(ref this.defaultTemplate, value, defaultTemplateChangedArgs);
        }

        public bool DefaultTemplateReadonly
        {
            get => this.defaultTemplateReadonly;
            set => this.Set(ref this.defaultTemplateReadonly, value, defaultTemplateReadonlyChangedArgs);
        }

        /// <summary>
        /// Kept separate from DefaultTemplateReadonly; nothing in this class couples the two, so
        /// any rule tying one to the other is kept elsewhere.
        /// </summary>
        public bool DefaultTemplateReadonlyEnabled
        {
            get => this.defaultTemplateReadonlyEnabled;
            set => this.Set(ref this.defaultTemplateReadonlyEnabled, value, defaultTemplateReadonlyEnabledChangedArgs);
        }

        public bool Generate
        {
            get => this.generate;
            set => this.Set(ref this.generate, value, generateChangedArgs);
        }

        public bool Spellout
        {
            get => this.spellout;
            set => this.Set(ref this.spellout, value, spelloutChangedArgs);
        }

        public bool ViewPasswordPolicy
        {
            get => this.viewPasswordPolicy;
            set => this.Set(ref this.viewPasswordPolicy, value, viewPasswordPolicyChangedArgs);
        }

        public bool MustChangePasswordAtNextLogon
        {
            get => this.mustChangePasswordAtNextLogon;
            set => this.Set(ref this.mustChangePasswordAtNextLogon, value, mustChangePasswordAtNextLogonChangedArgs);
        }

        public bool CannotChangePassword
        {
            get => this.cannotChangePassword;
            set => this.Set(ref this.cannotChangePassword, value, cannotChangePasswordChangedArgs);
        }

        public bool PasswordNeverExpires
        {
            get => this.passwordNeverExpires;
            set => this.Set(ref this.passwordNeverExpires, value, passwordNeverExpiresChangedArgs);
        }

        /// <summary>
        /// OptionsVisible and OptionsReadonly are independent; setting one passes only its own
        /// args, so a view depending on both must react to each.
        /// </summary>
        public bool OptionsVisible
        {
            get => this.optionsVisible;
            set => this.Set(ref this.optionsVisible, value, optionsVisibleChangedArgs);
        }

        public bool OptionsReadonly
        {
            get => this.optionsReadonly;
            set => this.Set(ref this.optionsReadonly, value, optionsReadonlyChangedArgs);
        }

        public bool DefaultOptionsForSingleUser
        {
            get => this.defaultOptionsForSingleUser;
            set => this.Set(ref this.defaultOptionsForSingleUser, value, defaultOptionsForSingleUserChangedArgs);
        }

        public bool UnlockAccount
        {
            get => this.unlockAccount;
            set => this.Set(ref this.unlockAccount, value, unlockAccountChangedArgs);
        }

        public bool SendSMSVerification
        {
            get => this.sendSmsVerification;
            set => this.Set(ref this.sendSmsVerification, value, sendSMSVerificationChangedArgs);
        }
    }
}
