/*
 * Works out the Exchange Online recipient state of a directory object for the M365 tenant it is
 * associated with, and records it on that object. StampProperties builds one context holding the
 * target, the tenant and a single stamping-properties instance. It resolves values into that
 * instance and then calls Save on it in a finally block, so the results are written even when a
 * step fails. A fetcher is chosen by object kind (user, group or contact). Each fetcher first
 * re-checks a previously stored Exchange object id. If that id is missing or no longer resolves,
 * it searches for a matching recipient through PowerShell get commands, run by an executor that is
 * created and disposed within the call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	/// <summary>
	/// The ExchangeOnlinePropertiesStamper used in the AD adapter.
	/// </summary>
	internal class ExchangeOnlinePropertiesStamper : IExchangeOnlinePropertiesStamper
	{
		/// <summary>
		/// Searches for other objects that already carry the same Exchange object id. It is handed
		/// to every context, so fetchers can detect and settle conflicting claims.
		/// </summary>
		private readonly IExtendingObjectFetcher extendingObjectFetcher;

		/// <summary>
		/// Creates the PowerShell executor for the tenant's Exchange organization. One executor is
		/// created for each StampProperties call that gets as far as fetching.
		/// </summary>
		private readonly IPowerShellCommandExecutorFactory commandExecutorFactory;


		/// <summary>
		/// Initializes a new instance of the <see cref="ExchangeOnlinePropertiesStamper"/> class.
		/// </summary>
		public ExchangeOnlinePropertiesStamper() : this(ExchangeOnlinePowerShellCommandExecutorFactory.Singleton, ExtendingObjectFetcher.Instance)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExchangeOnlinePropertiesStamper"/> class.
		/// </summary>
		/// <param name="commandExecutorFactory">The factory of <see cref="IPowerShellCommandExecutor"/>.</param>
		/// <param name="extendingObjectFetcher">The <see cref="IExtendingObjectFetcher"/> implementation.</param>
		public ExchangeOnlinePropertiesStamper(IPowerShellCommandExecutorFactory commandExecutorFactory, IExtendingObjectFetcher extendingObjectFetcher)
		{
			this.commandExecutorFactory = commandExecutorFactory;
			this.extendingObjectFetcher = extendingObjectFetcher;
		}


		/// <summary>
		/// Sets M365 properties for the targetObject.
		/// </summary>
		/// <param name="targetObject">The <see cref="IAdmObject"/> to stamp.</param>
		/// <param name="associatedTenant">The <see cref="M365Tenant"/> instance the object has to be associated with.</param>
		/// <param name="options">The set of options that affect how properties are stamped.</param>
		/// <exception cref="Daldalio.Lorverio.Adsi.Exchange.PowerShellApi.ExchangeOnlinePSException">The execution of a PowerShell cmdlet has failed in M365.</exception>
		public void StampProperties(IAdmObject targetObject, M365Tenant associatedTenant, StampExchangeOnlinePropertiesOptions options = StampExchangeOnlinePropertiesOptions.None)
		{
			// Every later step changes the StampingProperties instance held by this context, and
			// only the finally block below calls Save on it.
			var context = new StampPropertiesContext(targetObject, associatedTenant, extendingObjectFetcher);

			try
			{
				// Any exception from resolution or from the remote commands lands here.
				// RecipientType is set to null instead of None, while other values already changed
				// before the failure are kept. The exception is swallowed unless the
				// ThrowException flag is set.
				DetermineActualPropertyValues(context);
			}
			catch (Exception)
			{
				context.StampingProperties.RecipientType = null;
				if ((options & StampExchangeOnlinePropertiesOptions.ThrowException) != 0)
				{
					throw;
				}
			}
			finally
			{
				// Runs on success, on a swallowed failure and on rethrow alike, so whatever was
				// set before the failure is passed to Save each time.
				context.StampingProperties.Save(context.TargetObject);
			}
		}


		/// <summary>
		/// Resolution goes through ordered stages, and each one can end it early: no tenant,
		/// changed tenant, missing credential, no matching M365 organization, unsupported object
		/// kind, and finally the fetcher's queries.
		/// </summary>
		private void DetermineActualPropertyValues(StampPropertiesContext context)
		{
			// With no associated tenant, the values are reset and the recipient type is set
			// explicitly to None, so the object is recorded as having no Exchange Online
			// recipient.
			if (context.AssociatedTenant == null)
			{
				context.StampingProperties.Reset(true);
				context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
				return;
			}

			// For example, an object last stamped for tenant A and now associated with tenant B
			// has its A-era values reset before B's id is recorded. An Exchange id from A is
			// therefore never looked up in B.
			if (context.StampingProperties.LastKnownAssociatedTenantId != context.AssociatedTenant.Id)
			{
				context.StampingProperties.Reset(true);
				context.StampingProperties.LastKnownAssociatedTenantId = context.AssociatedTenant.Id;
			}
			
			// With no credential, and in the check below with no organization, the method returns
			// without querying. Only the tenant reset above, if any, takes effect.
			if (context.AssociatedTenant.Credential == null)
				return;

			if (!ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.TryGetM365Organization(context.AssociatedTenant, out var organization))
				return;

			// Objects that are not users, groups or contacts get no Exchange id and a recipient
			// type of None.
			PropertiesFetcher fetcher = CreatePropertiesFetcher(context);
			if (fetcher == null)
			{
				context.StampingProperties.ExchangeObjectId = null;
				context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
				return;
			}

			// The executor lives only for the fetch and is disposed even if a command throws. The
			// exception then reaches StampProperties.
			using (IPowerShellCommandExecutor commandExecutor = commandExecutorFactory.CreateExecutor(organization, false))
			{
				fetcher.FetchProperties(commandExecutor);
			}
		}

		/// <summary>
		/// Users and groups are recognized through their interfaces, checked in that order.
		/// Contacts are recognized by their objectClass name, compared ignoring case, so "Contact"
		/// also matches.
		/// </summary>
		private static PropertiesFetcher CreatePropertiesFetcher(StampPropertiesContext context)
		{
			if (context.TargetObject is IAdmUser)
			{
				return new UserPropertiesFetcher(context);
			}

			if (context.TargetObject is IAdmGroup)
			{
				return new GroupPropertiesFetcher(context);
			}

			string objectClass = AdsiHelper.GetObjectClassName(context.TargetObject);
			if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "contact"))
			{
				return new ContactPropertiesFetcher(context);
			}

			return null;
		}


		/// <summary>
		/// Per-call state shared between the stamper and the fetcher it creates. Its references are
		/// set once in the constructor and never replaced.
		/// </summary>
		private class StampPropertiesContext
		{
			private readonly IAdmObject targetObject;

			private readonly M365Tenant associatedTenant;

			private readonly M365StampingProperties stampingProperties;

			private readonly IExtendingObjectFetcher extendingObjectFetcher;


			public StampPropertiesContext(IAdmObject targetObject, M365Tenant associatedTenant, IExtendingObjectFetcher extendingObjectFetcher)
			{
				this.targetObject = targetObject;
				this.extendingObjectFetcher = extendingObjectFetcher;
				this.associatedTenant = associatedTenant;
				this.stampingProperties = new M365StampingProperties(targetObject);
			}

			public IAdmObject TargetObject => targetObject;

			public M365Tenant AssociatedTenant => associatedTenant;

			public M365StampingProperties StampingProperties => stampingProperties;

			public IExtendingObjectFetcher ExtendingObjectFetcher => extendingObjectFetcher;
		}

		/// <summary>
		/// Template for the per-kind lookup. FetchProperties tries the stored Exchange id first and
		/// falls back to FetchPropertiesWithoutObjectId. Subclasses supply the identity lookup and
		/// the fallback search.
		/// </summary>
		private abstract class PropertiesFetcher
		{
			private readonly StampPropertiesContext context;

			/// <summary>
			/// Returns null when no recipient with that identity is found, which makes the caller
			/// drop the stored id.
			/// </summary>
			protected abstract RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor);

			protected abstract void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor);
			
			
			protected PropertiesFetcher(StampPropertiesContext context)
			{
				this.context = context;
			}


			protected StampPropertiesContext Context => context;

			public virtual void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				// Recorded here unconditionally, whereas the caller records it only when the
				// tenant changed.
				context.StampingProperties.LastKnownAssociatedTenantId = context.AssociatedTenant.Id;

				if (context.StampingProperties.ExchangeObjectId.HasValue)
				{
					// An empty format string gives the Guid's default "D" form, 32 hex digits in
					// hyphen-separated groups, which is used as the identity.
					RecipientInfo recipientInfo = FetchRecipientInfoByIdentity(context.StampingProperties.ExchangeObjectId.Value.ToString(string.Empty, CultureInfo.InvariantCulture), commandExecutor);
					if (recipientInfo != null)
					{
						context.StampingProperties.RecipientType = ConvertToM365RecipientType(recipientInfo.RecipientType);
						context.StampingProperties.RecipientTypeDetails = ConvertToM365RecipientTypeDetails(recipientInfo.RecipientTypeDetails);
						// The external directory id is filled only when none is stored yet and the
						// response carries a non-empty value. An existing value is never
						// overwritten on this path.
						if (context.StampingProperties.ExternalDirectoryObjectId == null
							&& !string.IsNullOrEmpty(recipientInfo.ExternalDirectoryObjectId))
						{
							SetExternalDirectoryObjectId(recipientInfo.ExternalDirectoryObjectId);
						}

						return;
					}

					// The stored id no longer resolves, so it is cleared and the fallback search
					// runs. That search may match a different recipient.
					context.StampingProperties.ExchangeObjectId = null;
					context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
				}

				FetchPropertiesWithoutObjectId(commandExecutor);
			}


			/// <summary>
			/// User mailboxes map to MailboxEnabled. Mail users, mail contacts and the listed mail
			/// group types map to MailEnabled. Every other type maps to None.
			/// </summary>
			protected static ExchangeOnlineRecipientType ConvertToM365RecipientType(RecipientType recipientType)
			{
				switch (recipientType)
				{
					case RecipientType.UserMailbox:
						return ExchangeOnlineRecipientType.MailboxEnabled;

					case RecipientType.MailUser:
					case RecipientType.MailContact:
					case RecipientType.MailUniversalDistributionGroup:
					case RecipientType.MailUniversalSecurityGroup:
					case RecipientType.MailNonUniversalGroup:
						return ExchangeOnlineRecipientType.MailEnabled;

					default:
						return ExchangeOnlineRecipientType.None;
				}
			}

			/// <summary>
			/// Only these four mailbox kinds are mapped. Any other value yields null, which clears
			/// the stored details when assigned.
			/// </summary>
			protected static ExchangeOnlineRecipientTypeDetails? ConvertToM365RecipientTypeDetails(PSRecipientTypeDetails recipientTypeDetails)
			{
				switch (recipientTypeDetails)
				{
					case PSRecipientTypeDetails.UserMailbox: return ExchangeOnlineRecipientTypeDetails.UserMailbox;
					case PSRecipientTypeDetails.SharedMailbox: return ExchangeOnlineRecipientTypeDetails.SharedMailbox;
					case PSRecipientTypeDetails.RoomMailbox: return ExchangeOnlineRecipientTypeDetails.RoomMailbox;
					case PSRecipientTypeDetails.EquipmentMailbox: return ExchangeOnlineRecipientTypeDetails.EquipmentMailbox;
					default: return default(ExchangeOnlineRecipientTypeDetails?);
				}
			}

			/// <summary>
			/// Prefers the first proxy address that parses as a primary SMTP address. It falls back
			/// to the mail attribute and returns null when neither gives a non-empty value.
			/// </summary>
			protected string GetEmailAddress()
			{
				var proxyAddresses = AdsiHelper.GetAttributeValues<string>(Context.TargetObject, AttributeNames.ProxyAddresses, false);
				if (proxyAddresses != null)
				{
					foreach (string proxyAddress in proxyAddresses)
					{
						AdmExchangeProxyAddress exchProxyAddress = AdmExchangeProxyAddress.Parse(proxyAddress);
						if (exchProxyAddress.IsPrimary && exchProxyAddress.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP)
						{
							return exchProxyAddress.Address;
						}
					}
				}

				string primarySmtpAddressAttr = AdsiHelper.GetAttributeValue<string>(Context.TargetObject, AttributeNames.Mail, null, false);
				if (!string.IsNullOrEmpty(primarySmtpAddressAttr))
				{
					return primarySmtpAddressAttr;
				}

				return null;
			}

			protected IList<string> GetX500ProxyAddresses()
			{
				return GetX500ProxyAddresses(Context.TargetObject);
			}

			/// <summary>
			/// Keeps the values that start with "x500:" (case-insensitive) and strips that prefix.
			/// For example, "X500:/o=Org/cn=Foo" yields "/o=Org/cn=Foo". A bare "x500:" is skipped,
			/// and a missing attribute yields an empty array.
			/// </summary>
			private static IList<string> GetX500ProxyAddresses(IAdmObject obj)
			{
				var proxyAddresses = AdsiHelper.GetAttributeValues<string>(obj, AttributeNames.ProxyAddresses, false);
				if (proxyAddresses == null)
				{
					return Array.Empty<string>();
				}

				var x500ProxyAddresses = new List<string>(proxyAddresses.Length);
				foreach (string address in proxyAddresses)
				{
					if (address.StartsWith("x500:", StringComparison.OrdinalIgnoreCase)
						&& address.Length > "x500:".Length)
					{
						x500ProxyAddresses.Add(address.Substring("x500:".Length));
					}
				}

				return x500ProxyAddresses;
			}

			protected string ReplaceDomainWithInitialDomain(string email)
			{
				string initialDomain = Context.AssociatedTenant.GetInitialDomain();
				if (email.EndsWith(CommonStrings.Symbol_AtSign + initialDomain, StringComparison.OrdinalIgnoreCase))
				{
					return email;
				}

				int idx = email.LastIndexOf('@');
				if (idx < 0)
				{
					return email + CommonStrings.Symbol_AtSign + initialDomain;
				}

				return email.Substring(0, idx) + CommonStrings.Symbol_AtSign + initialDomain;
			}

			/// <summary>
			/// Returns true when the target may claim this recipient. The other objects holding the
			/// same Exchange object id are each either reset and saved, or found to win, in which
			/// case the method returns false. Resets made before a false return stay in place.
			/// </summary>
			protected bool EnsureNoOtherExtendingObjectWithSameIdExist(MailRecipientPropertySet recipient)
			{
				var criteria = new Criteria.Criteria();
				criteria.AddType(
					"*",
					new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
						{
							new SimpleCriteriaItem
							{
								// The "ne" item leaves out results whose adm-ExtendingObjectGuid
								// is the target's own GUID, so the target's own record never
								// counts as a conflict.
								Property = "adm-ExtendingObjectGuid",
								Operator = "ne",
								Values = { Context.TargetObject.ObjectInfo.ObjectGuid.ToByteArray() },
							},
							new SimpleCriteriaItem
							{
								Property = "adm-O365ExchangeObjectId",
								Operator = "eq",
								Values = { recipient.Guid.ToByteArray() },
							},
						},
					});
				
				var results = Context.ExtendingObjectFetcher
					.FetchExtendingObjects(
						criteria,
						new [] { "objectClass", "objectGuid", "adm-ExtendingObjectGuid" },
						false)
					.ToArray();
				if (results.Length == 0)
					return true;

				// Computed once for all results: whether the target has an X500 address equal to
				// the recipient's LegacyExchangeDN, ignoring case. A missing whenCreated reads as
				// DateTime.MinValue.
				bool legacyExchangeIdMatched = GetX500ProxyAddresses().Any(address => StringComparer.OrdinalIgnoreCase.Equals(address, recipient.LegacyExchangeDN));
				var whenCreated = AdsiHelper.GetAttributeValue<DateTime>(Context.TargetObject, AttributeNames.WhenCreated, DateTime.MinValue, false);

				foreach (AdmSearchResult result in results)
				{
					IAdmObject obj = AdmObjectBinder.BindToObject(result, null, false);
					var stampingProperties = new M365StampingProperties(obj);

					Guid? extendingObjectGuid = result.GetGuidValue("adm-ExtendingObjectGuid");
					// A result with no adm-ExtendingObjectGuid, or one whose object cannot be
					// bound (the COMException case below), is treated as stale. It is reset, saved
					// and skipped.
					if (extendingObjectGuid == null)
					{
						stampingProperties.Reset(true);
						stampingProperties.Save(obj);
						continue;
					}

					IAdmObject extendingObj;
					try
					{
						extendingObj = AdmObjectBinder.BindToObject(extendingObjectGuid.Value, null, false, new [] { AttributeNames.ProxyAddresses, AttributeNames.WhenCreated });
					}
					catch (COMException)
					{
						stampingProperties.Reset(true);
						stampingProperties.Save(obj);
						continue;
					}

					bool existingExtendingObjLegacyExchangeIdMatched = GetX500ProxyAddresses(extendingObj).Any(address => StringComparer.OrdinalIgnoreCase.Equals(address, recipient.LegacyExchangeDN));
					// When only one side matches the legacy DN, that side wins. If the other
					// object matches, the target gives up. Otherwise the other object's stamp is
					// reset.
					if (legacyExchangeIdMatched != existingExtendingObjLegacyExchangeIdMatched)
					{
						if (existingExtendingObjLegacyExchangeIdMatched)
						{
							return false; // Since the other M365 object is more likely the same object existed on-premise.
						}

						stampingProperties.Reset(true);
						stampingProperties.Save(obj);
					}
					else
					{
						// When both sides match the legacy DN or neither does, the strictly
						// earlier creation time wins, and ties favor the target. For example,
						// another object created on day 1 beats a target created on day 2, while
						// one created on day 3 is reset.
						var existingExtendingObjWhenCreated = AdsiHelper.GetAttributeValue<DateTime>(extendingObj, AttributeNames.WhenCreated, DateTime.MinValue, false);
						if (existingExtendingObjWhenCreated < whenCreated)
						{
							return false; // Since the other M365 object was created earlier than this.
						}

						stampingProperties.Reset(true);
						stampingProperties.Save(obj);
					}
				}

				return true;
			}

			/// <summary>
			/// A value that does not parse as a Guid, including null, is ignored and leaves any
			/// stored value in place.
			/// </summary>
			protected void SetExternalDirectoryObjectId(string value)
			{
				if (!Guid.TryParse(value, out Guid v))
				{
					return;
				}

				Context.StampingProperties.ExternalDirectoryObjectId = v;
			}


			/// <summary>
			/// Each pair maps a directory attribute name to a property name on the M365 object.
			/// Display name is special: an empty on-premise value counts as a match. The first
			/// mismatch returns false, and an empty map returns true.
			/// </summary>
			protected static bool AreSimilar(IADsPropertyList onPremiseObjectPropertyList, PSPropertySet m365Object, Dictionary<string, string> propertiesToCompare)
			{
				foreach (KeyValuePair<string, string> pair in propertiesToCompare)
				{
					object onPremiseValue = AdsiHelper.GetAttributeValue<object>(onPremiseObjectPropertyList, pair.Key, null);
					object m365Value = m365Object.GetPropertyValue(pair.Value);
					if (StringComparer.OrdinalIgnoreCase.Equals(pair.Key, AttributeNames.DisplayName))
					{
						string onPremiseDisplayName = (string)onPremiseValue;
						if (string.IsNullOrEmpty(onPremiseDisplayName) || AreValuesEqual(onPremiseDisplayName, (string)m365Value))
						{
							continue;
						}

						return false;
					}

					if (!AreValuesEqual(onPremiseValue, m365Value))
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Dispatches on the M365 value's runtime type. Strings are compared as strings, and a
			/// non-string on-premise value is treated as null. String arrays are compared as sets,
			/// and an empty M365 array matches a non-array on-premise value. Any other pair matches
			/// only when both values are null.
			/// </summary>
			private static bool AreValuesEqual(object onPremiseValue, object m365Value)
			{
				if (m365Value is string m365StringValue)
				{
					return AreValuesEqual(onPremiseValue as string, m365StringValue);
				}

				if (m365Value is string[] m365AddressesValue)
				{
					if (!(onPremiseValue is string[] onPremiseAddressesValue))
						return m365AddressesValue.Length == 0;

					return AreValuesEqual(onPremiseAddressesValue, m365AddressesValue);
				}

				if (onPremiseValue == null && m365Value == null)
					return true;

				return false;
			}

			/// <summary>
			/// Lengths must agree before the ordinal set comparison, so duplicates matter only
			/// through the count. For example, {"a","a","b"} equals {"a","b","b"}, but {"a","b"}
			/// does not equal {"a","a"}.
			/// </summary>
			private static bool AreValuesEqual(string[] onPremiseValue, string[] m365Value)
			{
				if (onPremiseValue.Length != m365Value.Length)
				{
					return false;
				}

				var addresses = new HashSet<string>(onPremiseValue, StringComparer.Ordinal);
				return addresses.SetEquals(m365Value);
			}

			/// <summary>
			/// Null and empty count as equal to each other. Otherwise the comparison is
			/// case-sensitive and ordinal, so "Sales" does not equal "sales".
			/// </summary>
			private static bool AreValuesEqual(string onPremiseValue, string m365Value)
			{
				if (string.IsNullOrEmpty(onPremiseValue) || string.IsNullOrEmpty(m365Value))
				{
					return string.IsNullOrEmpty(onPremiseValue) && string.IsNullOrEmpty(m365Value);
				}

				return StringComparer.Ordinal.Equals(onPremiseValue, m365Value);
			}
		}

		/// <summary>
		/// Resolves users through their M365 account. When the account is licensed for Exchange but
		/// no mailbox is found yet, it reports MailboxNotReady.
		/// </summary>
		private class UserPropertiesFetcher : PropertiesFetcher
		{
			private M365AccountInfo accountInfo;
			private bool accountInfoFetched;


			public UserPropertiesFetcher(StampPropertiesContext context) : base(context)
			{
			}


			private M365AccountInfo AccountInfo
			{
				get
				{
					// A separate flag is used instead of a null check, so a null account-info
					// result is cached as well and not fetched again.
					if (!accountInfoFetched)
					{
						accountInfo = ((IM365Account)Context.TargetObject).GetAccountInfo(Context.AssociatedTenant);
						accountInfoFetched = true;
					}

					return accountInfo;
				}
			}


			public override void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				base.FetchProperties(commandExecutor);

				// Runs after the base lookup. If no mailbox was found (null, None or MailEnabled)
				// but the account has a license with Exchange, the type becomes MailboxNotReady
				// and the details are cleared. For example, a licensed user reported as a mail
				// user ends up MailboxNotReady.
				if (!Context.StampingProperties.RecipientType.HasValue
					|| Context.StampingProperties.RecipientType.Value == ExchangeOnlineRecipientType.None
					|| Context.StampingProperties.RecipientType.Value == ExchangeOnlineRecipientType.MailEnabled)
				{
					if (AccountInfo != null && AccountInfo.HasLicenseWithExchange())
					{
						Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.MailboxNotReady;
						Context.StampingProperties.RecipientTypeDetails = null;
					}
				}
			}

			protected override RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				OrgPersonPresentationObjectPropertySet onPremiseUser = GetUserByIdentity(identity, commandExecutor);
				return onPremiseUser != null
					? new RecipientInfo
					{
						RecipientType = onPremiseUser.RecipientType,
						RecipientTypeDetails = onPremiseUser.RecipientTypeDetails,
						ExternalDirectoryObjectId = onPremiseUser.ExternalDirectoryObjectId
					}
					: null;
			}

			/// <summary>
			/// Without account info the user cannot be looked up, so it becomes None. Otherwise the
			/// account's ObjectId is the identity, and a hit stamps the Exchange Guid, both types
			/// and the external id.
			/// </summary>
			protected override void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor)
			{
				M365AccountInfo accountInfo = AccountInfo;
				if (accountInfo == null)
				{
					Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
					return;
				}

				OrgPersonPresentationObjectPropertySet user = GetUserByIdentity(accountInfo.ObjectId, commandExecutor);
				if (user != null)
				{
					Context.StampingProperties.ExchangeObjectId = user.Guid;
					Context.StampingProperties.RecipientType = ConvertToM365RecipientType(user.RecipientType);
					Context.StampingProperties.RecipientTypeDetails = ConvertToM365RecipientTypeDetails(user.RecipientTypeDetails);
					SetExternalDirectoryObjectId(user.ExternalDirectoryObjectId);
				}
				else
				{
					Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
				}
			}


			/// <summary>
			/// A remote not-found error becomes null, and every other failure propagates. When
			/// several objects are returned, only the first is used.
			/// </summary>
			private static OrgPersonPresentationObjectPropertySet GetUserByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var cmd = new GetUserCommand();
					cmd.Identity = identity;
					commandExecutor.Execute(cmd);

					var ans = cmd.GetResultObjects();
					return ans.Count > 0 ? ans[0] : null;
				}
				catch (ExchangeOnlinePSException ex) when (ex.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Resolves contacts, and skips all queries when the contact has no email address.
		/// </summary>
		private class ContactPropertiesFetcher : PropertiesFetcher
		{
			/// <summary>
			/// Maps the directory displayName attribute to the M365 DisplayName property for the
			/// AreSimilar check.
			/// </summary>
			private static readonly Dictionary<string, string> propertiesToCompare = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
				{
					{ AttributeNames.DisplayName, nameof(MailRecipientPropertySet.DisplayName) },
				};


			public ContactPropertiesFetcher(StampPropertiesContext context) : base(context)
			{
			}

			public override void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				// Without a primary SMTP proxy address or a mail value, even a stored Exchange id
				// is not checked. The id is cleared and the type set to None.
				string emailAddress = GetEmailAddress();
				if (string.IsNullOrEmpty(emailAddress))
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
					return;
				}

				base.FetchProperties(commandExecutor);
			}

			protected override RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				MailEnabledPersonPropertySet contact = GetContactByIdentity(identity, commandExecutor);
				return contact != null
					? new RecipientInfo
					{
						RecipientType = contact.RecipientType,
						RecipientTypeDetails = contact.RecipientTypeDetails,
						ExternalDirectoryObjectId = contact.ExternalDirectoryObjectId
					}
					: null;
			}

			protected override void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor)
			{
				MailEnabledPersonPropertySet contact = GetAssociatedContact(commandExecutor);
				if (contact != null)
				{
					Context.StampingProperties.ExchangeObjectId = contact.Guid;
					Context.StampingProperties.RecipientType = ConvertToM365RecipientType(contact.RecipientType);
					Context.StampingProperties.RecipientTypeDetails = ConvertToM365RecipientTypeDetails(contact.RecipientTypeDetails);
					SetExternalDirectoryObjectId(contact.ExternalDirectoryObjectId);
				}
				else
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
				}
			}

			/// <summary>
			/// Lookup order is each X500 legacy DN, then the email address. The first X500 hit
			/// decides the outcome, even when a conflict check rejects it, and no later address is
			/// tried.
			/// </summary>
			private MailEnabledPersonPropertySet GetAssociatedContact(IPowerShellCommandExecutor commandExecutor)
			{
				// Try to find M365 contact by the legtacy DN stored in X500 proxy address.
				foreach (string proxyAddress in this.GetX500ProxyAddresses())
				{
					MailEnabledPersonPropertySet contact = GetContactByIdentity(proxyAddress, commandExecutor);
					if (contact != null)
					{
						return EnsureNoOtherExtendingObjectWithSameIdExist(contact) ? contact : null;
					}
				}

				// Try to find M365 contact by the ProxyAddress/SMTP value.
				string emailAddress = GetEmailAddress();
				if (!string.IsNullOrEmpty(emailAddress))
				{
					MailEnabledPersonPropertySet contact = GetContactByIdentity(emailAddress, commandExecutor);
					// Short-circuit order means the conflict check, which can reset other objects,
					// runs only after the display-name comparison passes.
					return contact != null && IsAssociatedContact(contact) && EnsureNoOtherExtendingObjectWithSameIdExist(contact) ? contact : null;
				}

				return null;
			}

			/// <summary>
			/// GetInfoEx loads the compared attributes into the object's property cache before they
			/// are read through IADsPropertyList.
			/// </summary>
			private bool IsAssociatedContact(MailEnabledPersonPropertySet contact)
			{
				((IADs)Context.TargetObject).GetInfoEx(propertiesToCompare.Keys.ToArray(), 0);
				if (!AreSimilar((IADsPropertyList)Context.TargetObject, contact, propertiesToCompare))
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Same not-found handling as the user lookup: the remote not-found error becomes null,
			/// and only the first result is used.
			/// </summary>
			private static MailEnabledPersonPropertySet GetContactByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var cmd = new GetMailContactCommand { Identity = identity };
					commandExecutor.Execute(cmd);

					var ans = cmd.GetResultObjects();
					return ans.Count > 0 ? ans[0] : null;
				}
				catch (ExchangeOnlinePSException ex) when (ex.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Resolves mail-enabled groups. It is like the contact path but adds a retry with the
		/// tenant's initial domain.
		/// </summary>
		private class GroupPropertiesFetcher : PropertiesFetcher
		{
			private static readonly Dictionary<string, string> propertiesToCompare = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
				{
					{ AttributeNames.DisplayName, nameof(MailRecipientPropertySet.DisplayName) },
				};


			public GroupPropertiesFetcher(StampPropertiesContext context) : base(context)
			{
			}


			public override void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				string emailAddress = GetEmailAddress();
				if (string.IsNullOrEmpty(emailAddress))
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
					return;
				}

				base.FetchProperties(commandExecutor);
			}

			protected override RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				MailEnabledGroupPropertySet group = GetGroupByIdentity(identity, commandExecutor);
				return group != null
					? new RecipientInfo
					{
						RecipientType = group.RecipientType,
						RecipientTypeDetails = group.RecipientTypeDetails,
						ExternalDirectoryObjectId = group.ExternalDirectoryObjectId
					}
					: null;
			}

			protected override void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor)
			{
				MailEnabledGroupPropertySet group = GetAssociatedGroup(commandExecutor);
				if (group != null)
				{
					Context.StampingProperties.ExchangeObjectId = group.Guid;
					Context.StampingProperties.RecipientType = ConvertToM365RecipientType(group.RecipientType);
					Context.StampingProperties.RecipientTypeDetails = ConvertToM365RecipientTypeDetails(group.RecipientTypeDetails);
					SetExternalDirectoryObjectId(group.ExternalDirectoryObjectId);
				}
				else
				{
					// Unlike the contact path, the recipient type details are also cleared here.
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = ExchangeOnlineRecipientType.None;
					Context.StampingProperties.RecipientTypeDetails = null;
				}
			}

			/// <summary>
			/// Tries each X500 legacy DN, then the email, then the email rewritten to the initial
			/// domain. The first lookup that returns a group decides the outcome.
			/// </summary>
			private MailEnabledGroupPropertySet GetAssociatedGroup(IPowerShellCommandExecutor commandExecutor)
			{
				// Try to find M365 group by the legtacy DN stored in X500 proxy address.
				foreach (string proxyAddress in this.GetX500ProxyAddresses())
				{
					MailEnabledGroupPropertySet group = GetGroupByIdentity(proxyAddress, commandExecutor);
					if (group != null)
					{
						return EnsureNoOtherExtendingObjectWithSameIdExist(group) ? group : null;
					}
				}

				// Try to find M365 group by the ProxyAddress/SMTP value.
				string emailAddress = GetEmailAddress();
				if (!string.IsNullOrEmpty(emailAddress))
				{
					MailEnabledGroupPropertySet group = GetGroupByIdentity(emailAddress, commandExecutor);
					if (group != null)
					{
						return IsAssociatedGroup(group) && EnsureNoOtherExtendingObjectWithSameIdExist(group) ? group : null;
					}

					// Try replacing email domain with its initial domain. Required for some M365 tenants.
					string emailAddressInitialDomain = ReplaceDomainWithInitialDomain(emailAddress);
					// The retry runs only when the rewrite changed the address, compared ignoring
					// case, so an address already at the initial domain is not queried twice.
					if (!StringComparer.OrdinalIgnoreCase.Equals(emailAddress, emailAddressInitialDomain))
					{
						group = GetGroupByIdentity(emailAddressInitialDomain, commandExecutor);
						if (group != null)
						{
							return IsAssociatedGroup(group) && EnsureNoOtherExtendingObjectWithSameIdExist(group) ? group : null;
						}
					}
				}

				return null;
			}

			private static MailEnabledGroupPropertySet GetGroupByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var cmd = new GetDistributionGroupCommand { Identity = identity };
					commandExecutor.Execute(cmd);

					var ans = cmd.GetResultObjects();
					return ans.Count > 0 ? ans[0] : null;
				}
				catch (ExchangeOnlinePSException ex) when (ex.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
				{
					return null;
				}
			}

			/// <summary>
			/// Same check as for contacts: loads the compared attributes, then requires AreSimilar
			/// to pass.
			/// </summary>
			private bool IsAssociatedGroup(MailEnabledGroupPropertySet group)
			{
				var propNames = new List<string>();
				propNames.AddRange(propertiesToCompare.Keys);
				((IADs)Context.TargetObject).GetInfoEx(propNames.ToArray(), 0);
				if (!AreSimilar((IADsPropertyList)Context.TargetObject, group, propertiesToCompare))
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Common shape for the three values each identity lookup returns, so the base
		/// FetchProperties works with users, contacts and groups alike.
		/// </summary>
		protected class RecipientInfo
		{
			public RecipientType RecipientType { get; set; }
			public PSRecipientTypeDetails RecipientTypeDetails { get; set; }
			public string ExternalDirectoryObjectId { get; set; }
		}
	}
}
