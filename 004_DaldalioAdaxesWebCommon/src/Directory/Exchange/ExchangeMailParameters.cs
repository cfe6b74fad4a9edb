using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Exchange parameters for a mail-enabled object.
    /// </summary>
    public abstract class ExchangeMailParameters
    {
        /// <summary>
        /// Gets the type of Exchange parameters.
        /// </summary>
        public abstract ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
        {
            // Each subclass returns a constant that identifies its kind, for example the group
            // subclass.
            get;
        }

        /// <summary>
        /// Not part of JSON and carries no modification flag, so it has to be set in code after the
        /// object is built or deserialized.
        /// </summary>
        private string parametersKey;
        /// <summary>
        /// Gets or sets the key of the object's Exchange parameters.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string ParametersKey
        {
            get
            {
                return parametersKey;
            }
            set
            {
                parametersKey = value;
            }
        }

        private string alias;
        /// <summary>
        /// Gets or sets the Alias attribute.
        /// </summary>
        public string Alias
        {
            get
            {
                return alias;
            }
            set
            {
                // Setting null or an empty string still raises the flag; the stored value is
                // applied as it is, not skipped.
                aliasModificationEnabled = true;
                alias = value;
            }
        }
        private bool aliasModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="Alias"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool AliasModificationEnabled
        {
            get
            {
                return aliasModificationEnabled;
            }
        }

        private bool emailAddressPolicyEnabled;
        /// <summary>
        /// Gets or sets whether email addresses must be updated according to configured email address policies.
        /// </summary>
        public bool EmailAddressPolicyEnabled
        {
            get
            {
                return emailAddressPolicyEnabled;
            }
            set
            {
                // Without this flag a deserialized false could not be told apart from a property
                // that was never sent.
                emailAddressPolicyEnabledModificationEnabled = true;
                emailAddressPolicyEnabled = value;
            }
        }
        private bool emailAddressPolicyEnabledModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="EmailAddressPolicyEnabled"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool EmailAddressPolicyEnabledModificationEnabled
        {
            get
            {
                return emailAddressPolicyEnabledModificationEnabled;
            }
        }

        private bool hiddenFromExchangeAddressList;
        /// <summary>
        /// Gets or sets whether the object is hidden from exchange address lists.
        /// </summary>
        public bool HiddenFromExchangeAddressList
        {
            get
            {
                return hiddenFromExchangeAddressList;
            }
            set
            {
                hiddenFromExchangeAddressListModificationEnabled = true;
                hiddenFromExchangeAddressList = value;
            }
        }
        private bool hiddenFromExchangeAddressListModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="HiddenFromExchangeAddressList"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HiddenFromExchangeAddressListModificationEnabled
        {
            get
            {
                return hiddenFromExchangeAddressListModificationEnabled;
            }
        }

        private string simpleDisplayName;
        /// <summary>
        /// Gets or sets the object's simple display name.
        /// </summary>
        public string SimpleDisplayName
        {
            get
            {
                return simpleDisplayName;
            }
            set
            {
                simpleDisplayNameModificationEnabled = true;
                simpleDisplayName = value;
            }
        }
        private bool simpleDisplayNameModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="SimpleDisplayName"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool SimpleDisplayNameModificationEnabled
        {
            get
            {
                return simpleDisplayNameModificationEnabled;
            }
        }

        private string mailTip;
        /// <summary>
        /// Gets and sets the message displayed to people writing emails to the object.
        /// </summary>
        public string MailTip
        {
            get
            {
                return mailTip;
            }
            set
            {
                mailTipModificationEnabled = true;
                mailTip = value;
            }
        }
        private bool mailTipModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="MailTip"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool MailTipModificationEnabled
        {
            get
            {
                return mailTipModificationEnabled;
            }
        }

        private DirectoryObjectReference[] sendAs;
        /// <summary>
        /// Gets or sets users to whom the Send As permission is granted.
        /// </summary>
        public DirectoryObjectReference[] SendAs
        {
            get
            {
                return sendAs;
            }
            // The array reference is stored as given; changing its elements later does not raise
            // the flag, so only assigning a new array counts as a change.
            set
            {
                // Null still raises the flag, which keeps it distinct from an empty array as far
                // as this class is concerned.
                sendAsModificationEnabled = true;
                sendAs = value;
            }
        }
        private bool sendAsModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="SendAs"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool SendAsModificationEnabled
        {
            get
            {
                return sendAsModificationEnabled;
            }
        }

        private DirectoryObjectReference[] grantSendOnBehalfTo;
        /// <summary>
        /// Gets and sets the users to whom the Send on Behalf permission is granted.
        /// </summary>
        public DirectoryObjectReference[] GrantSendOnBehalfTo
        {
            get
            {
                return grantSendOnBehalfTo;
            }
            // Same rule as SendAs: only assigning the array marks it for change, not editing its
            // elements.
            set
            {
                grantSendOnBehalfToModificationEnabled = true;
                grantSendOnBehalfTo = value;
            }
        }
        private bool grantSendOnBehalfToModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="GrantSendOnBehalfTo"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool GrantSendOnBehalfToModificationEnabled
        {
            get
            {
                return grantSendOnBehalfToModificationEnabled;
            }
        }

        private ExchangeProxyAddress[] emailAddresses;
        /// <summary>
        /// Gets or sets the object's email addresses.
        /// </summary>
        public ExchangeProxyAddress[] EmailAddresses
        {
            get
            {
                return emailAddresses;
            }
            // The array reference is stored as given; only reassignment raises the flag, not
            // editing its elements.
            set
            {
                emailAddressesModificationEnabled = true;
                emailAddresses = value;
            }
        }
        private bool emailAddressesModificationEnabled;
        /// <summary>
        /// Gets whether <see cref="EmailAddresses"/> must be modified.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool EmailAddressesModificationEnabled
        {
            get
            {
                return emailAddressesModificationEnabled;
            }
        }

        /// <summary>
        /// Has no modification flag of its own; any tracking is left to the object it holds, and a
        /// null value simply means there are no settings.
        /// </summary>
        private ExchangeMailFlowParameters mailFlowSettings;
        /// <summary>
        /// Gets or sets the object's mail flow settings.
        /// </summary>
        public ExchangeMailFlowParameters MailFlowSettings
        {
            get
            {
                return mailFlowSettings;
            }
            set
            {
                mailFlowSettings = value;
            }
        }

        /// <summary>
        /// Keyed by an integer index; there is no modification flag, so which entries are applied
        /// is decided by what the dictionary holds.
        /// </summary>
        private Dictionary<int, string> customAttributes;
        /// <summary>
        /// Gets the object's custom attributes.
        /// </summary>
        public Dictionary<int, string> CustomAttributes
        {
            // Get-only, so Newtonsoft.Json fills the existing dictionary instead of replacing it;
            // the lazy creation makes sure it never returns null.
            get
            {
                // Created on first access, so reading the property on an object that was never
                // loaded gives an empty dictionary, not null.
                if (customAttributes == null)
                {
                    customAttributes = new Dictionary<int, string>();
                }
                return customAttributes;
            }
        }

        /// <summary>
        /// Load-only values carry no modification flag, since they report server state and are not
        /// applied back.
        /// </summary>
        private ADM_EXCHANGE_VERSION exchangeVersion;
        /// <summary>
        /// Gets and sets (On load only) the version of the Exchange organization for which the parameters were loaded.
        /// </summary>
        public ADM_EXCHANGE_VERSION ExchangeVersion
        {
            get
            {
                return exchangeVersion;
            }
            // Set while loading; a value assigned before a save is never flagged for change.
            set
            {
                exchangeVersion = value;
            }
        }

        /// <summary>
        /// Load-only; null and empty both mean there are no warnings to show.
        /// </summary>
        private string[] warnings;
        /// <summary>
        /// Gets or sets (On load only) non-critical error messages.
        /// </summary>
        public string[] Warnings
        {
            get
            {
                return warnings;
            }
            set
            {
                warnings = value;
            }
        }
    }
}
