/*
 * Holds the mail settings shared by every concrete mail DTO, with each subclass supplying
 * ParametersType. Most properties follow one pattern: the setter raises a matching
 * ModificationEnabled flag before storing the value, and the flag is exposed read-only and
 * excluded from JSON. When Json.NET fills the object, only properties present in the input pass
 * through their setters, so the flags tell a consumer which settings were supplied. Properties
 * without a flag, such as ExchangeVersion, Warnings and the policy support and error fields, are
 * plain storage with no change tracking.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public abstract class ExchangeMailParameters
	{
		/// <summary>
		/// Excluded from JSON, so it never round-trips through serialization. It also has no
		/// modification flag.
		/// </summary>
		[JsonIgnore]
		public string ParametersKey
		{
			get => parametersKey;
			set => parametersKey = value;
		}

		public string Alias
		{
			get     => alias;
			// The setter marks the alias as modified before storing the value, so assigning the
			// same alias or a null alias still counts as a change.
			set
			{
				aliasModificationEnabled = true;
				alias = value;
			}
		}

		[JsonIgnore]
		public bool AliasModificationEnabled => aliasModificationEnabled;
	
		public bool EmailAddressPolicyEnabled
		{
			get     => emailAddressPolicyEnabled;
			set
			{
				emailAddressPolicyEnabledModificationEnabled = true;
				emailAddressPolicyEnabled = value;
			}
		}

		[JsonIgnore]
		public bool EmailAddressPolicyEnabledModificationEnabled => emailAddressPolicyEnabledModificationEnabled;

		/// <summary>
		/// A plain value with no flag. Unlike EmailAddressPolicyEnabled, it is serialized both ways
		/// but never tracked as a change.
		/// </summary>
		public bool IsEmailAddressPolicyEnabledSupported
		{
			get     => isEmailAddressPolicyEnabledSupported;
			set     { isEmailAddressPolicyEnabledSupported = value; }
		}

		public string SetEmailAddressPolicyEnabledError
		{
			get     => setEmailAddressPolicyEnabledError;
			set     { setEmailAddressPolicyEnabledError = value; }
		}

		public bool HiddenFromExchangeAddressList
		{
			get     => hiddenFromExchangeAddressList;
			set
			{
				hiddenFromExchangeAddressListModificationEnabled = true;
				hiddenFromExchangeAddressList = value;
			}
		}

		[JsonIgnore]
		public bool HiddenFromExchangeAddressListModificationEnabled => hiddenFromExchangeAddressListModificationEnabled;

		public string SimpleDisplayName
		{
			get     => simpleDisplayName;
			set
			{
				simpleDisplayNameModificationEnabled = true;
				simpleDisplayName = value;
			}
		}

		[JsonIgnore]
		public bool SimpleDisplayNameModificationEnabled => simpleDisplayNameModificationEnabled;

		public string MailTip
		{
			get     => mailTip;
			set
			{
				mailTipModificationEnabled = true;
				mailTip = value;
			}
		}

		[JsonIgnore]
		public bool MailTipModificationEnabled => mailTipModificationEnabled;

		/// <summary>
		/// The array reference is stored as given, so elements changed later through that reference
		/// are not flagged. Only assigning an array raises SendAsModificationEnabled.
		/// </summary>
		public DirectoryObjectReferenceDto[] SendAs
		{
			get     => sendAs;
			set
			{
				sendAsModificationEnabled = true;
				sendAs = value;
			}
		}

		[JsonIgnore] 
		public bool SendAsModificationEnabled => sendAsModificationEnabled;

		public DirectoryObjectReferenceDto[] GrantSendOnBehalfTo
		{
			get     => grantSendOnBehalfTo;
			set
			{
				grantSendOnBehalfToModificationEnabled = true;
				grantSendOnBehalfTo = value;
			}
		}

		[JsonIgnore] 
		public bool GrantSendOnBehalfToModificationEnabled => grantSendOnBehalfToModificationEnabled;

		public ExchangeProxyAddress[] EmailAddresses
		{
			get     => emailAddresses;
			set
			{
				emailAddressesModificationEnabled = true;
				emailAddresses = value;
			}
		}

		[JsonIgnore]
		public bool EmailAddressesModificationEnabled => emailAddressesModificationEnabled;

		/// <summary>
		/// Stored without a flag, so replacing the mail flow settings is not reported as a
		/// modification by this class.
		/// </summary>
		public ExchangeMailFlowParameters MailFlowSettings
		{
			get     => mailFlowSettings;
			set     { mailFlowSettings = value; }
		}

		/// <summary>
		/// Created on first read, so the getter never returns null. With no setter, entries are
		/// added to the returned dictionary, and no flag tracks them.
		/// </summary>
		public Dictionary<int, string> CustomAttributes
		{
			get
			{
				if (customAttributes == null)
				{
					customAttributes = new Dictionary<int, string>();
				}

				return customAttributes;
			}
		}

		public ADM_EXCHANGE_VERSION ExchangeVersion
		{
			get     => exchangeVersion;
			set     { exchangeVersion = value; }
		}

		public string[] Warnings
		{
			get     => warnings;
			set     { warnings = value; }
		}
	
        /// <summary>
        /// The backing fields are declared after the properties. Each bool flag starts false, and
        /// no member clears it.
        /// </summary>
        private string                                parametersKey                      = default;

		private string                                alias                              = default;
		private bool                                  aliasModificationEnabled           = default;

		private bool                                  emailAddressPolicyEnabled          = default;
		private bool emailAddressPolicyEnabledModificationEnabled = default;

		private bool                                  isEmailAddressPolicyEnabledSupported = default;

		private string                                setEmailAddressPolicyEnabledError  = default;

		private bool                                  hiddenFromExchangeAddressList      = default;
		private bool hiddenFromExchangeAddressListModificationEnabled = default;
    
		private string                                simpleDisplayName                  = default;
		private bool                                  simpleDisplayNameModificationEnabled = default;
    
		private string                                mailTip                            = default;
		private bool                                  mailTipModificationEnabled = default;
    
		private DirectoryObjectReferenceDto[]         sendAs                             = default;
		private bool sendAsModificationEnabled = default;
    
		private DirectoryObjectReferenceDto[]         grantSendOnBehalfTo                = default;
		private bool                                  grantSendOnBehalfToModificationEnabled = default;
    
		private ExchangeProxyAddress[]                emailAddresses                     = default;
		private bool                                  emailAddressesModificationEnabled  = default;

		private ExchangeMailFlowParameters            mailFlowSettings                   = default;
    
		private Dictionary<int, string>               customAttributes                   = default;

		private ADM_EXCHANGE_VERSION                  exchangeVersion                    = default;

		private string[]                              warnings                           = default;

        /// <summary>
        /// Each concrete subclass returns a single fixed enum value that identifies which kind of
        /// mail parameters the instance carries.
        /// </summary>
        public abstract ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType { get; }
    }
}
