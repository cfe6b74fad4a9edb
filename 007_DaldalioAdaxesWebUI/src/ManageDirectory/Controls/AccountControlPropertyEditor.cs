/*
 * Shows an account's userAccountControl flags, pwdLastSet and adm-CanNotChangePassword as a column
 * of check boxes, each in its own Panel, and turns the ticks back into property modifications.
 * PopulatePropertyValuesCell builds the boxes, and DataBind(data) stores the three PropertyInfo
 * entries. DataBindChildren then sets visibility (from configuration or by object type) and
 * editability, and sets the initial ticks on the first request only. On submit, GetModifications
 * builds a userAccountControl value and a mask, limited to visible boxes and to bits that differ
 * from the original. It decides separately whether to write adm-CanNotChangePassword and
 * pwdLastSet, and the loaded pwdLastSet value is carried across postbacks in control state for
 * that decision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class AccountControlPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Sign bit of the 32-bit flag value, used as a pseudo-flag for the must-change box. It is
        /// the key for the configuration visibility check and the bit read from a pattern default
        /// value. GetModifications never puts this bit into the written value or mask, since
        /// must-change is written through pwdLastSet.
        /// </summary>
        private const ADS_USER_FLAG_ENUM UserMustChangePasswordFlag = unchecked((ADS_USER_FLAG_ENUM)int.MinValue);
        /// <summary>
        /// The three properties this editor reads and writes; DataBind(data) throws if any of them
        /// is missing from the dictionary it receives.
        /// </summary>
        private static readonly string[] affectedPropertyNames = new string[] { "userAccountControl", "pwdLastSet", "adm-CanNotChangePassword" };
        /// <summary>
        /// Each check box field is created in PopulatePropertyValuesCell with a Panel as its
        /// Parent, and every visibility read and write casts that Parent to Panel.
        /// </summary>
        private CheckBox userMustChangePasswordCheckBox;
        private CheckBox userCanNotChangePasswordCheckBox;
        private CheckBox passwordNeverExpireCheckBox;
        private CheckBox storePasswordReversibleCheckBox;
        private CheckBox workstationTrustAccountCheckBox;
        private CheckBox serverTrustAccountCheckBox;
        private CheckBox mnsLogonAccountCheckBox;
        private CheckBox accountDisabledCheckBox;
        private CheckBox smartCardRequiredCheckBox;
        private CheckBox accountTrustedForDelegationCheckBox;
        private CheckBox accountSensitiveCheckBox;
        private CheckBox useDESForAccountCheckBox;
        private CheckBox notRequireKerboresPreauthCheckBox;
        private CheckBox accountTrustedToAuthForDelegationCheckBox;
        private CheckBox partialSecretAccountCheckBox;
       
        /// <summary>
        /// These stay null until DataBind(data) runs. SetCheckBoxesEnableState and
        /// SetCheckBoxesValues dereference them without checks, so binding must come before
        /// DataBindChildren.
        /// </summary>
        private PropertyInfo userAccountControlInfo;
        private PropertyInfo pwdLastSetInfo;
        private PropertyInfo admCanNotChangePasswordInfo;
        /// <summary>
        /// pwdLastSet as Int64, set only on a non-postback bind and restored from control state
        /// afterwards. GetModifications treats 0 as the stored must-change state; if the object had
        /// no pwdLastSet value it stays 0.
        /// </summary>
        private long pwdLastSetLastValue;

        /// <summary>
        /// Null until Configure is called; while null or empty, visibility falls back to
        /// per-object-type defaults.
        /// </summary>
        private AccountOptionsEditorConfigurationOptions configOptions;

        protected override void DataBindChildren()
        {
            base.DataBindChildren();
            // For a target not bound to a directory object, the property label is blanked.
            if (!ParentFormView.TargetObject.IsObjectBound)
            {
                PropertyDisplayName = string.Empty;
            }
            // Visibility is set before anything reads ClientVisible, which GetAccountControlMask
            // later relies on; enable state follows from the editability of the three PropertyInfo
            // entries.
            SetCheckBoxesVisibility();
            SetCheckBoxesEnableState();
            // Ticks are loaded only on the first request; on a postback the posted check box state
            // is kept, and pwdLastSetLastValue comes from control state instead.
            if (!Page.IsPostBack)
            {
                SetCheckBoxesValues();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Registration makes ASP.NET call SaveControlState and LoadControlState, so
            // pwdLastSetLastValue survives postbacks even when view state is disabled.
            Page.RegisterRequiresControlState(this);
        }

        protected override void LoadControlState(object savedState)
        {
            // SaveControlState always stores a Pair; any other state is passed whole to the base,
            // and pwdLastSetLastValue keeps its default of 0.
            var pair = savedState as System.Web.UI.Pair;
            if (pair == null)
            {
                base.LoadControlState(savedState);
                return;
            }
            base.LoadControlState(pair.First);
            // The cast expects Second to be the long written by SaveControlState.
            pwdLastSetLastValue = (long)pair.Second;
        }
        
        protected override object SaveControlState()
        {
            // First holds the base state and Second the last pwdLastSet value; LoadControlState
            // reads them back in the same order.
            return new Pair(base.SaveControlState(), pwdLastSetLastValue);
        }

        protected override void PopulatePropertyNameCell()
        {
            base.PopulatePropertyNameCell();
            // Replaces whatever caption the base set with the fixed Account Options caption.
            PropertyDisplayName = ManageDirectoryStrings.AccountOptions;
        }

        /// <summary>
        /// Creation order here is render order, since each InitCheckBox appends a new Panel to
        /// PropertyValuesCell.
        /// </summary>
        protected override void PopulatePropertyValuesCell()
        {
            InitCheckBox(out userMustChangePasswordCheckBox, ManageDirectoryStrings.UserMustChangePassword);
            // The manager below is given these fixed IDs, so renaming a box means changing the
            // matching manager property too.
            userMustChangePasswordCheckBox.ID = "MustChange";

            InitCheckBox(out userCanNotChangePasswordCheckBox, AccountOptionsStrings.UserCanNotChangePassword);
            userCanNotChangePasswordCheckBox.ID = "CanNotChange";

            InitCheckBox(out passwordNeverExpireCheckBox, AccountOptionsStrings.PasswordNeverExpired);
            passwordNeverExpireCheckBox.ID = "NeverExpired";

            var passwordCheckBoxesManager = new PasswordCheckBoxesManager();

            passwordCheckBoxesManager.MustChangePasswordCheckBoxID = userMustChangePasswordCheckBox.ID;
            passwordCheckBoxesManager.CanNotChangePasswordCheckBoxID = userCanNotChangePasswordCheckBox.ID;
            passwordCheckBoxesManager.PasswordNeverExpireCheckBoxID = passwordNeverExpireCheckBox.ID;

            // The manager is added after the three boxes whose IDs it holds.
            PropertyValuesCell.Controls.Add(passwordCheckBoxesManager);

            InitCheckBox(out workstationTrustAccountCheckBox, AccountOptionsStrings.WorkstationTrustAccount);
            // As with the password boxes, fixed IDs are handed to the computer account manager
            // below.
            workstationTrustAccountCheckBox.ID = "WorkstationTrustAccount";

            InitCheckBox(out serverTrustAccountCheckBox, AccountOptionsStrings.ServerTrustAccount);
            serverTrustAccountCheckBox.ID = "ServerTrustAccount";

            InitCheckBox(out partialSecretAccountCheckBox, AccountOptionsStrings.ComputerAccountForRodc);
            partialSecretAccountCheckBox.ID = "PartialSecretAccount";

            var computerAccountOptionsCheckBoxesManager = new ComputerAccountOptionsCheckBoxesManager();

            computerAccountOptionsCheckBoxesManager.WorkstationTrustAccountCheckBoxID = workstationTrustAccountCheckBox.ID;
            computerAccountOptionsCheckBoxesManager.ServerTrustAccountCheckBoxID = serverTrustAccountCheckBox.ID;
            computerAccountOptionsCheckBoxesManager.PartialSecretAccountCheckBoxID = partialSecretAccountCheckBox.ID;

            // Added after the workstation, server and partial-secret boxes it refers to.
            PropertyValuesCell.Controls.Add(computerAccountOptionsCheckBoxesManager);

            // The remaining boxes get no explicit ID and are not linked to any manager.
            InitCheckBox(out mnsLogonAccountCheckBox, AccountOptionsStrings.MnsLogonAccount);
            InitCheckBox(out storePasswordReversibleCheckBox, AccountOptionsStrings.StorePasswordReversible);
            InitCheckBox(out accountDisabledCheckBox, AccountOptionsStrings.AccountDisabled);
            InitCheckBox(out smartCardRequiredCheckBox, AccountOptionsStrings.SmartCardRequiredForLogon);
            InitCheckBox(out accountTrustedForDelegationCheckBox, AccountOptionsStrings.AccountTrustedForDelegation);
            InitCheckBox(out accountSensitiveCheckBox, AccountOptionsStrings.AccountSensitive);
            InitCheckBox(out useDESForAccountCheckBox, AccountOptionsStrings.UseDESForAccount);
            InitCheckBox(out notRequireKerboresPreauthCheckBox, AccountOptionsStrings.NotRequireKerboresPreauth);
            InitCheckBox(out accountTrustedToAuthForDelegationCheckBox, AccountOptionsStrings.AccountTrustedAuthDelegation);
        }

        protected override IList<string> AffectedPropertyNames
        {
            get
            {
                // Returns the shared static array, so every call yields the same instance.
                return affectedPropertyNames;
            }
        }

        protected override bool ContainsEditableControls
        {
            get
            {
                // After SetCheckBoxesEnableState this equals userAccountControlInfo.Editable,
                // because the twelve non-password boxes are enabled exactly when it is, and the
                // three password boxes need it as well. Visibility is not considered, so hidden
                // but enabled boxes still count.
                return userMustChangePasswordCheckBox.Enabled
                    || userCanNotChangePasswordCheckBox.Enabled
                    || passwordNeverExpireCheckBox.Enabled
                    || storePasswordReversibleCheckBox.Enabled
                    || accountDisabledCheckBox.Enabled
                    || smartCardRequiredCheckBox.Enabled
                    || accountTrustedForDelegationCheckBox.Enabled
                    || accountSensitiveCheckBox.Enabled
                    || useDESForAccountCheckBox.Enabled
                    || notRequireKerboresPreauthCheckBox.Enabled
                    || workstationTrustAccountCheckBox.Enabled
                    || serverTrustAccountCheckBox.Enabled
                    || mnsLogonAccountCheckBox.Enabled
                    || accountTrustedToAuthForDelegationCheckBox.Enabled
                    || partialSecretAccountCheckBox.Enabled;
            }
        }

        protected override void DataBind(IDictionary<string, PropertyInfo> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // A failed TryGetValue leaves the field null and throws InvalidOperationException
            // naming the property, so no binding happens.
            if (!data.TryGetValue("userAccountControl", out userAccountControlInfo))
            {
                var errorMessage = ExceptionHelper.FormatMessage(Strings.ErrorInfoPropertyNotFetchedTemplate, "userAccountControl");
                throw new InvalidOperationException(errorMessage);
            }
            if (!data.TryGetValue("pwdLastSet", out pwdLastSetInfo))
            {
                var errorMessage = ExceptionHelper.FormatMessage(Strings.ErrorInfoPropertyNotFetchedTemplate, "pwdLastSet");
                throw new InvalidOperationException(errorMessage);
            }
            if (!data.TryGetValue("adm-CanNotChangePassword", out admCanNotChangePasswordInfo))
            {
                var errorMessage = ExceptionHelper.FormatMessage(Strings.ErrorInfoPropertyNotFetchedTemplate, "adm-CanNotChangePassword");
                throw new InvalidOperationException(errorMessage);
            }
            // Binding proceeds only after all three entries are stored, since DataBindChildren
            // reads them.
            DataBind();
        }

        protected override PropertyModification[] GetModifications()
        {
            // Order matters below: the must-change clears caused by can-not-change and
            // never-expire happen before the pwdLastSet decision reads that box.
            var modifications = new List<PropertyModification>();
            // The mask holds only bits whose boxes are visible, so options hidden from the user
            // are never changed.
            var accountControlMask = GetAccountControlMask();
            // Written only when the box is enabled; ticking it forces must-change off, so the two
            // are never requested together.
            if (userCanNotChangePasswordCheckBox.Enabled)
            {
                if (userCanNotChangePasswordCheckBox.Checked)
                {
                    userMustChangePasswordCheckBox.Checked = false;
                }
                var canNotChangePasswordModification = new PropertyModification("adm-CanNotChangePassword", userCanNotChangePasswordCheckBox.Checked);
                modifications.Add(canNotChangePasswordModification);
            }
            // Only bits from enabled and ticked boxes enter the new value; every other bit is 0
            // and, if it is also in the mask, is cleared.
            var accountControlNewValue = (ADS_USER_FLAG_ENUM)0;
            // A user not yet bound gets ADS_UF_NORMAL_ACCOUNT in both the value and the mask, so a
            // new user carries that bit even though no box shows it.
            if (StringComparer.OrdinalIgnoreCase.Equals(ParentFormView.TargetObject.ObjectType, "user") 
                && !ParentFormView.TargetObject.IsObjectBound)
            {
                accountControlNewValue = ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT;
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_NORMAL_ACCOUNT;
            }
            // Never-expire also clears must-change, so both cannot be requested at once.
            if (passwordNeverExpireCheckBox.Enabled && passwordNeverExpireCheckBox.Checked)
            {
                userMustChangePasswordCheckBox.Checked = false;
                accountControlNewValue |= ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
            }
            // Each call adds its flag only when its box is enabled and ticked.
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(storePasswordReversibleCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED);
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(accountDisabledCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);            
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(smartCardRequiredCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED);            
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(accountTrustedForDelegationCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION);            
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(accountSensitiveCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED);            
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(useDESForAccountCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY);            
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(notRequireKerboresPreauthCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH);
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(workstationTrustAccountCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT);
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(serverTrustAccountCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(mnsLogonAccountCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT);
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(partialSecretAccountCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT);
            accountControlNewValue |= RetrieveCheckBoxFlagIfSelected(accountTrustedToAuthForDelegationCheckBox, ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION);

            // Nothing is written for userAccountControl when the property is read-only or no flag
            // box is visible.
            if (userAccountControlInfo.Editable && accountControlMask != 0)
            {
                var originalValue = GetOriginalValue();
                // With no readable original (no value, or one that would not cast), the visible
                // mask is used without reduction.
                if (originalValue != null)
                {
                    // XOR leaves set only the bits that differ from the original. Example:
                    // original 0x202 (normal account plus disabled), and on a bound user Disabled
                    // is unticked, giving a new value of 0. XOR gives 0x202, and a mask holding
                    // 0x2 but not 0x200 ends as 0x2, so the modification carries value 0 with mask
                    // 0x2.
                    var mask = originalValue.Value ^ (int)accountControlNewValue;
                    accountControlMask &= mask;
                }
                // If no visible bit differs, no userAccountControl modification is added.
                if (accountControlMask != 0)
                {
                    var accountControlModification = new PropertyModification("userAccountControl", (int)accountControlNewValue, accountControlMask);
                    modifications.Add(accountControlModification);
                }
            }
            // The must-change state is written only through pwdLastSet; a null new value means
            // pwdLastSet is left alone.
            if (userMustChangePasswordCheckBox.Enabled)
            {
                AdsLargeInteger pwdLastSetNewValue = null;
                if (ParentFormView.TargetObject.IsObjectBound)
                {
                    // For a bound object, a write happens only when the tick disagrees with the
                    // value loaded at first bind. Ticked with a nonzero stored value writes a
                    // default AdsLargeInteger, and unticked with a stored 0 writes
                    // AdsLargeInteger(-1, -1). Example: stored 0 and the box left ticked, so no
                    // write.
                    if (userMustChangePasswordCheckBox.Checked)
                    {
                        if (pwdLastSetLastValue != 0)
                        {
                            pwdLastSetNewValue = new AdsLargeInteger();
                        }
                    }
                    else if (pwdLastSetLastValue == 0)
                    {
                        pwdLastSetNewValue = new AdsLargeInteger(-1, -1);
                    }
                }
                else
                {
                    // For an object not yet bound, one of the two values is always written.
                    if (userMustChangePasswordCheckBox.Checked)
                    {
                        pwdLastSetNewValue = new AdsLargeInteger();
                    }
                    else
                    {
                        pwdLastSetNewValue = new AdsLargeInteger(-1, -1);
                    }
                }
                if (pwdLastSetNewValue != null)
                {
                    var pwdLastSetModification = new PropertyModification("pwdLastSet", pwdLastSetNewValue);
                    modifications.Add(pwdLastSetModification);
                }
            }
            return modifications.ToArray();
        }

        private int? GetOriginalValue()
        {
            // Null when binding never supplied the property or it had no original value.
            if (userAccountControlInfo == null || userAccountControlInfo.OriginalValues.Count == 0)
            {
                return null;
            }
            try
            {
                // Only the first original value is used; any cast failure is swallowed and
                // reported as null, which makes GetModifications skip the XOR reduction.
                return (int)userAccountControlInfo.OriginalValues[0];
            }
            catch (Exception)
            {
            }
            return null;
        }

        public override void Configure(KeyValueConfigurationCollection parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            // Configured visibility applies only if this runs before DataBindChildren; otherwise
            // the per-type defaults are used.
            configOptions = new AccountOptionsEditorConfigurationOptions(parameters);
        }

        private int GetAccountControlMask()
        {
            int accountControlMask = 0;
            // The never-expire bit is included when either never-expire or must-change is visible.
            // The must-change pseudo-flag never enters the mask, and can-not-change has no bit
            // here since it writes adm-CanNotChangePassword.
            if (((Panel)passwordNeverExpireCheckBox.Parent).ClientVisible
                || ((Panel)userMustChangePasswordCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
            }
            if (((Panel)storePasswordReversibleCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED;
            }
            if (((Panel)accountDisabledCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
            }
            if (((Panel)smartCardRequiredCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED;
            }
            if (((Panel)accountTrustedForDelegationCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION;
            }
            if (((Panel)accountSensitiveCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED;
            }
            if (((Panel)useDESForAccountCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY;
            }
            if (((Panel)notRequireKerboresPreauthCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH;
            }
            if (((Panel)workstationTrustAccountCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
            }
            if (((Panel)serverTrustAccountCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
            }
            if (((Panel)mnsLogonAccountCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT;
            }
            if (((Panel)accountTrustedToAuthForDelegationCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION;
            }
            if (((Panel)partialSecretAccountCheckBox.Parent).ClientVisible)
            {
                accountControlMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT;
            }
            // With default visibility for a new user, at most the never-expire and disabled bits
            // can remain here, because every other flag's panel is hidden.
            return accountControlMask;
        }

        /// <summary>
        /// Loads the constituent objects that makeup the checkbox control and adds them to the controls collection.
        /// </summary>
        /// <param name="checkBox">The check box.</param>
        /// <param name="text">The text.</param>
        private void InitCheckBox(out CheckBox checkBox, string text)
        {
            // Visibility is toggled on this Panel, not on the box, and the rest of the class casts
            // checkBox.Parent to Panel, so the box must stay its direct child.
            var panel = new Panel();
            PropertyValuesCell.Controls.Add(panel);

            checkBox = new CheckBox();
            checkBox.CssClass = "checkbox";
            checkBox.Text = text;
            panel.Controls.Add(checkBox);
        }

        private static ADS_USER_FLAG_ENUM RetrieveCheckBoxFlagIfSelected(CheckBox checkBox, ADS_USER_FLAG_ENUM checkBoxFlag)
        {
            // A disabled box contributes 0 even if it shows ticked, so read-only options never set
            // a bit in the new value.
            if (!checkBox.Enabled || !checkBox.Checked)
            {
                return 0;
            }
            return checkBoxFlag;
        }

        private void SetCheckBoxesEnableState()
        {
            // Each of the three password boxes needs all three properties editable, because
            // ticking one of them can change userAccountControl, pwdLastSet and
            // adm-CanNotChangePassword together.
            userMustChangePasswordCheckBox.Enabled = userAccountControlInfo.Editable
                && pwdLastSetInfo.Editable
                && admCanNotChangePasswordInfo.Editable;

            userCanNotChangePasswordCheckBox.Enabled = userAccountControlInfo.Editable
                && pwdLastSetInfo.Editable
                && admCanNotChangePasswordInfo.Editable;

            passwordNeverExpireCheckBox.Enabled = userAccountControlInfo.Editable
                && pwdLastSetInfo.Editable
                && admCanNotChangePasswordInfo.Editable;

            // The other twelve boxes touch only userAccountControl bits.
            storePasswordReversibleCheckBox.Enabled = userAccountControlInfo.Editable;
            accountDisabledCheckBox.Enabled = userAccountControlInfo.Editable;
            smartCardRequiredCheckBox.Enabled = userAccountControlInfo.Editable;
            accountTrustedForDelegationCheckBox.Enabled = userAccountControlInfo.Editable;
            accountSensitiveCheckBox.Enabled = userAccountControlInfo.Editable;
            useDESForAccountCheckBox.Enabled = userAccountControlInfo.Editable;
            notRequireKerboresPreauthCheckBox.Enabled = userAccountControlInfo.Editable;
            workstationTrustAccountCheckBox.Enabled = userAccountControlInfo.Editable;
            serverTrustAccountCheckBox.Enabled = userAccountControlInfo.Editable;
            mnsLogonAccountCheckBox.Enabled = userAccountControlInfo.Editable;
            accountTrustedToAuthForDelegationCheckBox.Enabled = userAccountControlInfo.Editable;
            partialSecretAccountCheckBox.Enabled = userAccountControlInfo.Editable;
        }

        private void SetCheckBoxesVisibility()
        {
            // A non-empty configuration fully replaces the per-type defaults; no defaults are
            // applied on top of it.
            if (configOptions != null && !configOptions.IsEmpty())
            {
                ConfigureCheckBoxesVisibility();
                return;
            }
            SetCheckBoxesDefaultVisibility();
        }

        private void SetCheckBoxesDefaultVisibility()
        {
            // Type names compare case-insensitively. A user hides the five computer-only panels,
            // and a user not yet bound hides six more. A computer hides nine panels and shows the
            // workstation, server and partial-secret boxes; any other type leaves every panel as
            // created.
            if (StringComparer.OrdinalIgnoreCase.Equals(ParentFormView.TargetObject.ObjectType, "user"))
            {
                ((Panel)workstationTrustAccountCheckBox.Parent).ClientVisible = false;
                ((Panel)serverTrustAccountCheckBox.Parent).ClientVisible = false;
                ((Panel)mnsLogonAccountCheckBox.Parent).ClientVisible = false;
                ((Panel)accountTrustedToAuthForDelegationCheckBox.Parent).ClientVisible = false;
                ((Panel)partialSecretAccountCheckBox.Parent).ClientVisible = false;

                // An unbound user also hides reversible storage, smart card, both
                // delegation-related options, DES and pre-authentication.
                if (!ParentFormView.TargetObject.IsObjectBound)
                {
                    ((Panel)storePasswordReversibleCheckBox.Parent).ClientVisible = false;
                    ((Panel)smartCardRequiredCheckBox.Parent).ClientVisible = false;
                    ((Panel)accountTrustedForDelegationCheckBox.Parent).ClientVisible = false;
                    ((Panel)accountSensitiveCheckBox.Parent).ClientVisible = false;
                    ((Panel)useDESForAccountCheckBox.Parent).ClientVisible = false;
                    ((Panel)notRequireKerboresPreauthCheckBox.Parent).ClientVisible = false;
                }
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(ParentFormView.TargetObject.ObjectType, "computer"))
            {
                ((Panel)userMustChangePasswordCheckBox.Parent).ClientVisible = false;
                ((Panel)userCanNotChangePasswordCheckBox.Parent).ClientVisible = false;
                ((Panel)passwordNeverExpireCheckBox.Parent).ClientVisible = false;
                ((Panel)storePasswordReversibleCheckBox.Parent).ClientVisible = false;
                ((Panel)smartCardRequiredCheckBox.Parent).ClientVisible = false;
                ((Panel)accountSensitiveCheckBox.Parent).ClientVisible = false;
                ((Panel)useDESForAccountCheckBox.Parent).ClientVisible = false;
                ((Panel)notRequireKerboresPreauthCheckBox.Parent).ClientVisible = false;
                ((Panel)accountTrustedToAuthForDelegationCheckBox.Parent).ClientVisible = false;

                ((Panel)workstationTrustAccountCheckBox.Parent).ClientVisible = true;
                ((Panel)serverTrustAccountCheckBox.Parent).ClientVisible = true;
                ((Panel)partialSecretAccountCheckBox.Parent).ClientVisible = true;
            }
        }

        /// <summary>
        /// Each panel's visibility comes from the configuration, keyed by the box's flag.
        /// Must-change uses the sign-bit pseudo-flag, and can-not-change uses
        /// ADS_UF_PASSWD_CANT_CHANGE even though that box writes adm-CanNotChangePassword.
        /// </summary>
        private void ConfigureCheckBoxesVisibility()
        {
            ((Panel)userMustChangePasswordCheckBox.Parent).ClientVisible = configOptions.IsOptionVisible(UserMustChangePasswordFlag);
            ((Panel)userCanNotChangePasswordCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            ((Panel)passwordNeverExpireCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);
            ((Panel)storePasswordReversibleCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED);
            ((Panel)accountDisabledCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
            ((Panel)smartCardRequiredCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED);
            ((Panel)accountTrustedForDelegationCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION);
            ((Panel)accountSensitiveCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED);
            ((Panel)useDESForAccountCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY);
            ((Panel)notRequireKerboresPreauthCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH);
            ((Panel)workstationTrustAccountCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT);
            ((Panel)serverTrustAccountCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);
            ((Panel)mnsLogonAccountCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT);
            ((Panel)accountTrustedToAuthForDelegationCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION);
            ((Panel)partialSecretAccountCheckBox.Parent).ClientVisible = 
                configOptions.IsOptionVisible(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT);
        }     

        private void SetCheckBoxesValues()
        {
            // Starts from 0 when the property has no value, so every flag box then reads unticked
            // unless a pattern default applies.
            var userAccountControl = (ADS_USER_FLAG_ENUM)0;
            if (userAccountControlInfo.Values.Count > 0)
            {
                userAccountControl = (ADS_USER_FLAG_ENUM)userAccountControlInfo.Values[0];                
            }
            // Decides below whether a new object's must-change tick comes from the pattern's sign
            // bit or defaults to ticked.
            var retrievedFromPattern = false;
            if (userAccountControlInfo.PropertyPatternItemInfo != null 
                && userAccountControlInfo.PropertyPatternItemInfo.DefaultValueInfo != null)
            {
                var generatingMode = userAccountControlInfo.PropertyPatternItemInfo.DefaultValueInfo.GeneratingMode;
                // A pattern default overrides the stored value unless its mode is
                // SkipOnLoadGeneration or DisableGeneration. A default that cannot be cast is ignored, and the stored value is
                // kept.
                if (generatingMode != PropertyPatternGenerateDefaultValueMode.SkipOnLoadGeneration
                    && generatingMode != PropertyPatternGenerateDefaultValueMode.DisableGeneration)
                {
                    var defaultValInfo = userAccountControlInfo.PropertyPatternItemInfo.DefaultValueInfo;
                    try
                    {                        
                        userAccountControl = (ADS_USER_FLAG_ENUM)defaultValInfo.DefaultValue;
                        retrievedFromPattern = true;
                    }
                    catch (InvalidCastException)
                    {
                    }                    
                }
            }
            // With no stored pwdLastSet, a default AdsLargeInteger goes to the helper and
            // pwdLastSetLastValue keeps its current value.
            IADsLargeInteger lastSetAdsiLargeInt;
            if (pwdLastSetInfo.Values.Count > 0)
            {
                lastSetAdsiLargeInt = (IADsLargeInteger)pwdLastSetInfo.Values[0];
                // GetModifications compares against this value on later postbacks, after it has
                // been carried in control state.
                pwdLastSetLastValue = AdsLargeInteger.ToInt64(lastSetAdsiLargeInt);                
            }
            else
            {
                lastSetAdsiLargeInt = new AdsLargeInteger();
            }
            var cantChangePassword = false;
            if (admCanNotChangePasswordInfo.Values.Count > 0)
            {
                // Only the first value is read, cast to bool.
                cantChangePassword = (bool)admCanNotChangePasswordInfo.Values[0];
            }
            // For a new object, a pattern default with the sign bit set ticks must-change and one
            // without it leaves it unticked. With no usable pattern default, the box is ticked.
            if (!ParentFormView.TargetObject.IsObjectBound)
            {
                if (retrievedFromPattern)
                {
                    userMustChangePasswordCheckBox.Checked = (userAccountControl & UserMustChangePasswordFlag) != 0;
                }
                else
                {
                    userMustChangePasswordCheckBox.Checked = true;
                }
            }
            else
            {
                // For a bound object, the helper derives the tick from the stored pwdLastSet and
                // the flags.
                userMustChangePasswordCheckBox.Checked = AdsiHelper.GetUserMustChangePasswordFlag(lastSetAdsiLargeInt, userAccountControl);
            }
            // Either source ticks can-not-change: the adm-CanNotChangePassword value or the
            // ADS_UF_PASSWD_CANT_CHANGE bit.
            userCanNotChangePasswordCheckBox.Checked = cantChangePassword
                || (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) != 0;
            // These clears run after must-change is set, so can-not-change and never-expire always
            // override it, as they do in GetModifications.
            if (userCanNotChangePasswordCheckBox.Checked)
            {
                userMustChangePasswordCheckBox.Checked = false;
            }
            passwordNeverExpireCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0;
            if (passwordNeverExpireCheckBox.Checked)
            {
                userMustChangePasswordCheckBox.Checked = false;
            }
            // Each remaining box mirrors exactly one userAccountControl bit.
            storePasswordReversibleCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED) != 0;
            accountDisabledCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;
            smartCardRequiredCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) != 0;
            accountTrustedForDelegationCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION) != 0;
            accountSensitiveCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED) != 0;
            useDESForAccountCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY) != 0;
            notRequireKerboresPreauthCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH) != 0;
            workstationTrustAccountCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0;
            serverTrustAccountCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0;
            mnsLogonAccountCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT) != 0;
            accountTrustedToAuthForDelegationCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION) != 0;
            partialSecretAccountCheckBox.Checked = (userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT) != 0;
        }
    }
}
