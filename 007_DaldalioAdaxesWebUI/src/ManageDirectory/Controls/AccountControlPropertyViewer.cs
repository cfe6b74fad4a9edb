/*
 * Shows the account options of a directory object as a list of localized lines, one for each
 * option that is in effect. Configure stores the visibility settings read from the configuration
 * parameters. AddRequredPropertyNames asks for the attributes that the view reads.
 * DataBindChildren reads those attributes from the parent view's target object, builds a
 * dictionary from flag to label, filters it, and renders each remaining label in its own panel.
 * The filter uses the configured settings when any exist, and otherwise drops options that do not
 * apply to users or to computers. Configure must run before data binding, because the filter reads
 * the settings it stores.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Implements control, which displays account options of underlying DSE.
    /// </summary>
    public class AccountControlPropertyViewer : PropertyViewer
    {
        #region Fields

        /// <summary>
        /// Key for the "user must change password" option. It is not tested against
        /// userAccountControl; AdsiHelper decides it from the whole object. The unchecked cast lets
        /// it serve as its own dictionary key, so the visibility settings and the removal lists can
        /// name it like a flag.
        /// </summary>
        private const ADS_USER_FLAG_ENUM PasswordMustBeChangedFlag = unchecked((ADS_USER_FLAG_ENUM)int.MinValue);

        /// <summary>
        /// Set only by Configure and read during data binding, so it is null until Configure has
        /// run.
        /// </summary>
        AccountOptionsEditorConfigurationOptions configOptions;

        #endregion

        #region PropertyViewer members

        /// <summary>
        /// Configures execution context for this instance of <see cref="PropertyViewer"/>.
        /// </summary>
        /// <inheritdoc cref="PropertyViewer.Configure"/>
        public override void Configure(KeyValueConfigurationCollection parameters, DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            base.Configure(parameters, objectTypeElementFacade);
            // The base configuration runs first, and the options are then built from the same
            // parameter collection.
            this.configOptions = new AccountOptionsEditorConfigurationOptions(parameters);
        }

        /// <summary>
        /// Appends all required properies to the set.
        /// </summary>
        /// <inheritdoc cref="PropertyViewer.AddRequredPropertyNames"/>
        public override void AddRequredPropertyNames(HashSet<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // These three attributes must be loaded on the target object before DataBindChildren
            // runs. userAccountControl and adm-CanNotChangePassword are read in this class;
            // pwdLastSet is requested, though this class does not read it directly.
            propertyNames.Add("userAccountControl");
            propertyNames.Add("pwdLastSet");
            propertyNames.Add("adm-CanNotChangePassword");
        }

        #endregion

        #region Protected

        /// <summary>
        /// Supplies content for property name table cell.
        /// </summary>
        protected override void PopulatePropertyNameCell()
        {
            base.PopulatePropertyNameCell();

            // Set after the base call, so this fixed label is what the name cell ends up with.
            this.PropertyDisplayName = ManageDirectoryStrings.AccountOptions;
        }

        /// <summary>
        /// Populates the PropertyViewContainer with dynamically created content.
        /// </summary>
        protected override void DataBindChildren()
        {
            // Cleared first, so that binding again does not append a second copy of the option
            // list.
            this.PropertyValuesCell.Controls.Clear();

            ADS_USER_FLAG_ENUM userAccountControl =
                this.ParentDetailsView.TargetObject.GetPropertyValue<ADS_USER_FLAG_ENUM>("userAccountControl");
            bool canNotChangePassword = this.ParentDetailsView.TargetObject.GetPropertyValue<bool>("adm-CanNotChangePassword");

            // Add all accounting values which are set according active directory rules
            // Building set of fixed options
            var options = new Dictionary<ADS_USER_FLAG_ENUM, string>();
            // Each option is added at most once under its own key, so Add never meets a duplicate
            // key.
            if (AdsiHelper.GetUserMustChangePasswordFlag(this.ParentDetailsView.TargetObject))
            {
                options.Add(PasswordMustBeChangedFlag, ManageDirectoryStrings.UserMustChangePassword);
            }

            // This option comes from adm-CanNotChangePassword, not from the PASSWD_CANT_CHANGE bit
            // of userAccountControl; the flag is used only as its key.
            if (canNotChangePassword)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE, AccountOptionsStrings.UserCanNotChangePassword);
            }

            // Each remaining option is included when its bit is set. For example, a value with
            // ADS_UF_ACCOUNTDISABLE and ADS_UF_DONT_EXPIRE_PASSWD set yields those two labels,
            // plus any added by the two checks above.
            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD, AccountOptionsStrings.PasswordNeverExpired);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED, AccountOptionsStrings.StorePasswordReversible);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, AccountOptionsStrings.AccountDisabled);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED, AccountOptionsStrings.SmartCardRequiredForLogon);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_FOR_DELEGATION, AccountOptionsStrings.AccountTrustedForDelegation);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED, AccountOptionsStrings.AccountSensitive);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY, AccountOptionsStrings.UseDESForAccount);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH, AccountOptionsStrings.NotRequireKerboresPreauth);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT, AccountOptionsStrings.InterdomainTrustAccount);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT, AccountOptionsStrings.WorkstationTrustAccount);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT, AccountOptionsStrings.ServerTrustAccount);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT, AccountOptionsStrings.MnsLogonAccount);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT, AccountOptionsStrings.ComputerAccountForRodc);
            }

            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION) != 0)
            {
                options.Add(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION, AccountOptionsStrings.AccountTrustedAuthDelegation);
            }

            // Filtering runs after the whole set is built, so one visibility rule covers every
            // option, however it was detected.
            this.ConfigOptionsVisibility(options);

            // Only the labels are rendered; the keys serve only for filtering.
            foreach (var item in options.Values)
            {
                this.AddOption(item);
            }
        }

        /// <summary>
        /// Any configured settings replace the type-based defaults entirely; the defaults apply
        /// only when the configuration is empty.
        /// </summary>
        private void ConfigOptionsVisibility(Dictionary<ADS_USER_FLAG_ENUM, string> options)
        {
            if (!this.configOptions.IsEmpty())
            {
                // Keys to drop are gathered first and removed in a second loop, because removing
                // entries from a Dictionary while enumerating its Keys throws
                // InvalidOperationException.
                var hideOptions = new HashSet<ADS_USER_FLAG_ENUM>();
                foreach (var option in options.Keys)
                {
                    if (!this.configOptions.IsOptionVisible(option))
                    {
                        hideOptions.Add(option);
                    }
                }

                foreach (var option in hideOptions)
                {
                    options.Remove(option);
                }
            }
            else
            {
                this.SetDefaultVisibility(options);
            }
        }

        /// <summary>
        /// Default filter by object type, compared case-insensitively. A type other than user or
        /// computer keeps every option. Removing a key that is absent does nothing.
        /// </summary>
        private void SetDefaultVisibility(Dictionary<ADS_USER_FLAG_ENUM, string> options)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(this.ParentDetailsView.TargetObject.ObjectType, "user"))
            {
                // Users lose the computer-account options: workstation, server and MNS logon
                // accounts, authentication delegation and the read-only domain controller option.
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_MNS_LOGON_ACCOUNT);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(this.ParentDetailsView.TargetObject.ObjectType, "computer"))
            {
                // For computers, only account disabled, trusted for delegation, interdomain trust
                // account and MNS logon account can remain.
                options.Remove(PasswordMustBeChangedFlag);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_NOT_DELEGATED);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_USE_DES_KEY_ONLY);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_DONT_REQUIRE_PREAUTH);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION);
                options.Remove(ADS_USER_FLAG_ENUM.ADS_UF_PARTIAL_SECRETS_ACCOUNT);
            }
        }

        /// <summary>
        /// Adds <see cref="Panel"/> with given option name to the corresponding table cell.
        /// </summary>
        /// <param name="name">Option name.</param>
        private void AddOption(string name)
        {
            // Each option gets its own Panel, which renders as a block element, so the options
            // appear one per line.
            var panel = new Panel();

            var convertedName = new LiteralControl(name);
            panel.Controls.Add(convertedName);

            this.PropertyValuesCell.Controls.Add(panel);
        }

        #endregion
    }
}
