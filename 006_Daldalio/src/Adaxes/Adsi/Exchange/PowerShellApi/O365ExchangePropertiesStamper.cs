/*
 * Works out how an on-premises user, group or contact matches a recipient in Exchange Online and
 * writes the result (Exchange object id, recipient type and type details, last known tenant id)
 * back onto the on-premises object. StampProperties builds a shared context, picks a fetcher by
 * object kind and lets it query Exchange through a PowerShell command executor that lives only for
 * that call. A fetcher first re-checks a previously stored Exchange object id. When that id is
 * absent or no longer resolves, it searches Exchange by name and keeps only a single candidate
 * whose attributes match the on-premises object. Whatever happens, the stamped values are saved;
 * any failure leaves the recipient type cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using System.Management.Automation;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// Implements <see cref="IO365ExchangePropertiesStamper"/> using Exchange PowerShell API.
	/// </summary>
	internal class O365ExchangePropertiesStamper : IO365ExchangePropertiesStamper
	{
		/// <summary>
		/// Runs directory searches for extending objects; fetchers use it to skip Exchange objects
		/// that are already tied to another on-premises object.
		/// </summary>
		private IExtendingObjectFetcher extendingObjectFetcher;
		/// <summary>
		/// Creates the per-call PowerShell executor bound to the tenant's Exchange organization and
		/// credential.
		/// </summary>
		private IPowerShellCommandExecutorFactory commandExecutorFactory;

		/// <summary>
		/// Initializes a new instance of the <see cref="O365ExchangePropertiesStamper"/> class with default values
		/// for command executor factory and extending object fetcher.
		/// </summary>
		public O365ExchangePropertiesStamper()
			: this(O365ExchangePowerShellCommandExecutorFactory.Singleton, new ExtendingObjectFetcher())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="O365ExchangePropertiesStamper"/> class with specified
		/// command executor factory and extending object fetcher.
		/// </summary>
		/// <param name="commandExecutorFactory">An instance of <see cref="IPowerShellCommandExecutorFactory"/>
		/// that will be used to create PowerShell command executors when the instantiated class method
		/// is executed.</param>
		/// <param name="extendingObjectFetcher">An instance of <see cref="IExtendingObjectFetcher"/> to use
		/// when a method need to find extending objects.</param>
		public O365ExchangePropertiesStamper(IPowerShellCommandExecutorFactory commandExecutorFactory
			, IExtendingObjectFetcher extendingObjectFetcher)
		{
			// Both dependencies are kept for the life of the instance and shared by every
			// StampProperties call.
			this.commandExecutorFactory = commandExecutorFactory;
			this.extendingObjectFetcher = extendingObjectFetcher;
		}

		/// <summary>
		/// Determines an O365 identity and stamps object on-premises with fetched O365 Exchange properties.
		/// </summary>
		/// <param name="targetObject">A user or a group to stamp with O365 Exchange properties.</param>
		/// <param name="associatedTenant">The tenant to use for fetching information from Exchange Online.</param>
		/// <remarks>
		/// Any exception during call of this method resets the recipient type. The properties are saved in any case.
		/// </remarks>
		public void StampProperties(IAdmObject targetObject, O365Tenant associatedTenant)
		{
			// The context loads the target's current stamping values, so a fetcher can reuse an
			// Exchange object id stored by an earlier run.
			var context = new StampPropertiesContext(targetObject, associatedTenant, extendingObjectFetcher);
			try
			{
				// Failures here come from PowerShell calls or from an ambiguous match, which
				// throws DirectoryComException.
				DetermineActualPropertyValues(context);
			}
			catch (Exception)
			{
				// On any failure the recipient type is cleared rather than left with a partial or
				// stale value; the other stamped values are kept as they are.
				context.StampingProperties.RecipientType = null;
			}
			finally
			{
				// Runs on success and on failure, so a reset, a new tenant id or a cleared type
				// always reaches the object.
				context.StampingProperties.Save(context.TargetObject);
			}
		}

		private void DetermineActualPropertyValues(StampPropertiesContext context)
		{
			// With no tenant the object has no Exchange Online counterpart, so all stamped values
			// are dropped and the type is marked None.
			if (context.AssociatedTenant == null)
			{
				context.StampingProperties.Reset();
				context.StampingProperties.RecipientType = O365RecipientType.None;
				return;
			}

			// When the tenant changes, ids and types from the old tenant are meaningless and are
			// reset before the new tenant id is recorded.
			if (context.StampingProperties.LastKnownAssociatedTenantId != context.AssociatedTenant.Id)
			{
				context.StampingProperties.Reset();
				context.StampingProperties.LastKnownAssociatedTenantId = context.AssociatedTenant.Id;
			}

			// Without a credential Exchange cannot be queried; values kept from the same tenant
			// stay untouched, apart from a reset done above.
			if (context.AssociatedTenant.Credential == null)
				return;

			O365ExchangeOrganization o365ExchangeOrganization;
			// If the tenant has no known Exchange Online organization in the configuration cache,
			// nothing more is stamped.
			if (!ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.TryGetO365Organization(context.AssociatedTenant, out o365ExchangeOrganization))
				return;

			var propertiesFetcher = CreatePropertiesFetcher(context);
			// Objects that are not users, groups or contacts cannot have a matching recipient, so
			// the id is cleared and the type set to None.
			if (propertiesFetcher == null)
			{
				context.StampingProperties.ExchangeObjectId = null;
				context.StampingProperties.RecipientType = O365RecipientType.None;
			}
			else
			{
				// The executor is disposed as soon as fetching ends, also when fetching throws.
				using (var commandExecutor = commandExecutorFactory.CreateExecutor(o365ExchangeOrganization, context.AssociatedTenant.Credential))
				{
					propertiesFetcher.FetchProperties(commandExecutor);
				}
			}
		}

		/// <summary>
		/// Chooses the fetcher by object kind: interface checks for users and groups, then a
		/// case-insensitive objectClass check for contacts; anything else yields null.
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

			var targetObjectClass = AdsiHelper.GetObjectClass(context.TargetObject);
			if (StringComparer.OrdinalIgnoreCase.Equals(targetObjectClass, "contact"))
			{
				return new ContactPropertiesFetcher(context);
			}

			return null;
		}

		/// <summary>
		/// Shared state for one stamping run: the target, its tenant and the single
		/// stamping-properties instance that every fetcher writes into and StampProperties saves.
		/// </summary>
		private class StampPropertiesContext
		{
			private IAdmObject targetObject;
			private O365Tenant associatedTenant;
			private O365StampingProperties stampingProperties;
			private IExtendingObjectFetcher extendingObjectFetcher;

			public StampPropertiesContext(IAdmObject targetObject, O365Tenant associatedTenant, IExtendingObjectFetcher extendingObjectFetcher)
			{
				this.targetObject = targetObject;
				this.extendingObjectFetcher = extendingObjectFetcher;
				this.associatedTenant = associatedTenant;

				// Built once per run from the target, so all reads and writes in this run go to
				// the same instance.
				this.stampingProperties = new O365StampingProperties(targetObject);
			}

			public IAdmObject TargetObject
			{
				get { return targetObject; }
			}

			public O365Tenant AssociatedTenant
			{
				get { return associatedTenant; }
			}

			public O365StampingProperties StampingProperties
			{
				get { return stampingProperties; }
			}

			public IExtendingObjectFetcher ExtendingObjectFetcher
			{
				get { return extendingObjectFetcher; }
			}
		}

		/// <summary>
		/// Base for the per-kind fetchers. FetchProperties tries the stored Exchange object id
		/// first and falls back to FetchPropertiesWithoutObjectId, which subclasses implement as a
		/// name search plus attribute matching.
		/// </summary>
		private abstract class PropertiesFetcher
		{
			private StampPropertiesContext context;

			/// <summary>
			/// Must return null when Exchange has no object for the identity, so FetchProperties
			/// can clear the stale id and search again.
			/// </summary>
			protected abstract RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor);

			protected abstract void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor);

			protected PropertiesFetcher(StampPropertiesContext context)
			{
				this.context = context;
			}

			protected StampPropertiesContext Context
			{
				get { return context; }
			}

			public virtual void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				// Records the tenant the results belong to, so a later run with another tenant
				// resets them.
				context.StampingProperties.LastKnownAssociatedTenantId = context.AssociatedTenant.Id;

				if (context.StampingProperties.ExchangeObjectId != null)
				{
					// An empty format string gives the same hyphenated Guid text as the "D" format
					// used elsewhere for identities.
					var recipientInfo = FetchRecipientInfoByIdentity(context.StampingProperties.ExchangeObjectId.Value.ToString(string.Empty, CultureInfo.InvariantCulture), commandExecutor);
					if (recipientInfo != null)
					{
						// A stored id that still resolves only refreshes the type values; no new
						// search is done.
						context.StampingProperties.RecipientType = ConvertToO365RecipientType(recipientInfo.RecipientType);
						context.StampingProperties.RecipientTypeDetails = ConvertToO365RecipientTypeDetails(recipientInfo.RecipientTypeDetails);
						return;
					}

					// The stored id no longer resolves in Exchange, so it is dropped and the
					// object is matched again from scratch below.
					context.StampingProperties.ExchangeObjectId = null;
					context.StampingProperties.RecipientType = O365RecipientType.None;
				}

				FetchPropertiesWithoutObjectId(commandExecutor);
			}

			/// <summary>
			/// Mailboxes map to MailboxEnabled and the listed mail users, contacts and mail-enabled
			/// groups map to MailEnabled; every other recipient type maps to None.
			/// </summary>
			protected static O365RecipientType ConvertToO365RecipientType(RecipientType recipientType)
			{
				switch (recipientType)
				{
					case RecipientType.UserMailbox:
						return O365RecipientType.MailboxEnabled;

					case RecipientType.MailUser:
					case RecipientType.MailContact:
					case RecipientType.MailUniversalDistributionGroup:
					case RecipientType.MailUniversalSecurityGroup:
					case RecipientType.MailNonUniversalGroup:
						return O365RecipientType.MailEnabled;

					default:
						return O365RecipientType.None;
				}
			}

			/// <summary>
			/// Only the four mailbox kinds carry details; any other value, such as a group or
			/// contact, gives null, which clears the stored details.
			/// </summary>
			protected static O365RecipientTypeDetails? ConvertToO365RecipientTypeDetails(PSRecipientTypeDetails recipientTypeDetails)
			{
				switch (recipientTypeDetails)
				{
					case PSRecipientTypeDetails.UserMailbox:
						return O365RecipientTypeDetails.UserMailbox;
					case PSRecipientTypeDetails.SharedMailbox:
						return O365RecipientTypeDetails.SharedMailbox;
					case PSRecipientTypeDetails.RoomMailbox:
						return O365RecipientTypeDetails.RoomMailbox;
					case PSRecipientTypeDetails.EquipmentMailbox:
						return O365RecipientTypeDetails.EquipmentMailbox;
					default:
						return null;
				}
			}

			/// <summary>
			/// Checks each pair in propertiesToCompare, whose key is an on-premises attribute name
			/// and whose value is the matching Exchange property name; an empty dictionary counts
			/// as similar.
			/// </summary>
			protected static bool AreSimilar(
				IADsPropertyList onPremiseObjectPropertyList,
				PSPropertySet o365Object,
				Dictionary<string, string> propertiesToCompare)
			{
				foreach (var propertyDescription in propertiesToCompare)
				{
					var onPremiseObjectPropertyValue = AdsiHelper.GetAttributeValue<object>(onPremiseObjectPropertyList, propertyDescription.Key, null);
					var o365ObjectPropertyValue = o365Object.GetPropertyValue(propertyDescription.Value);

					// The displayName property is compared only when it is set on-premises
					if (StringComparer.OrdinalIgnoreCase.Equals(propertyDescription.Key, "displayName"))
					{
						// displayName is the only entry read as a string, and it is skipped when
						// empty on-premises, so an object without a display name is not rejected
						// on that property.
						string onPremiseDisplayName = (string)onPremiseObjectPropertyValue;

						if (!string.IsNullOrEmpty(onPremiseDisplayName))
						{
							if (!AreValuesEqual(onPremiseDisplayName, (string)o365ObjectPropertyValue))
								return false;
						}
					}
					else if (!AreValuesEqual(onPremiseObjectPropertyValue, o365ObjectPropertyValue))
					{
						return false;
					}
				}

				return true;
			}

			protected static bool AreCustomAttributesSame(
				IADsPropertyList targetObjectPropertyList,
				MailRecipientPropertySet mailEnabledContact)
			{
				// Custom attributes are numbered 1 to 15 on both sides; the first difference
				// rejects the candidate.
				for (int i = 1; i <= 15; i++)
				{
					string customAttributeName = AdmExchangeCustomAttributes.GetCustomAttributeName(i);
					string onPremiseObjectValue = AdsiHelper.GetAttributeValue<string>(targetObjectPropertyList, customAttributeName, null);
					string o365ObjectValue = mailEnabledContact.GetCustomAttributeValue(i);
					if (!AreValuesEqual(onPremiseObjectValue, o365ObjectValue))
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Lists the candidate names separated by commas, e.g. names A and B become "A, B",
			/// inside the localized ambiguity message.
			/// </summary>
			protected static string BuildAmbiguousMatchErrorMessage(IAdmObject targetObject, List<string> o365ObjectNames)
			{
				string onPremObjectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)targetObject);

				StringBuilder o365ObjectNamesListBuilder = new StringBuilder();
				for (int i = 0; i < o365ObjectNames.Count; i++)
				{
					if (i > 0)
						o365ObjectNamesListBuilder.Append(", ");
					o365ObjectNamesListBuilder.Append(o365ObjectNames[i]);
				}

				return string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorAssociateObjectWithO365AmbiguityTemplate, onPremObjectName, o365ObjectNamesListBuilder);
			}

			/// <summary>
			/// Builds (&amp;(!(adm-ExtendingObjectGuid=&lt;target
			/// guid&gt;))(adm-O365ExchangeObjectId=&lt;id&gt;)), so the target's own extending
			/// object is excluded and any other hit means the Exchange object is already tied to a
			/// different on-premises object.
			/// </summary>
			protected static bool DoesExtendingObjectWithSameIdExist(Guid o365ExchangeObjectId, StampPropertiesContext context)
			{
				StringBuilder filterBuilder = new StringBuilder();
				filterBuilder.Append("(&");
					filterBuilder.Append("(!");
						filterBuilder.Append(FilterBuilder.Create("adm-ExtendingObjectGuid", context.TargetObject.ObjectInfo.ObjectGuid));
					filterBuilder.Append(")");
					filterBuilder.Append(FilterBuilder.Create("adm-O365ExchangeObjectId", o365ExchangeObjectId));
				filterBuilder.Append(")");

				// No attributes are requested and only the first result is read, since existence
				// alone decides the answer.
				using (var iterator = context.ExtendingObjectFetcher.FetchExtendingObjects(filterBuilder.ToString(), new string[0]).GetEnumerator())
				{
					if (iterator.MoveNext())
						return true;
				}

				return false;
			}

			/// <summary>
			/// Chooses the comparison by the Exchange value's runtime type; a non-string
			/// on-premises value next to an Exchange string is treated as null.
			/// </summary>
			private static bool AreValuesEqual(object onPremiseValue, object o365Value)
			{
				{
					string o365ValueAsString = o365Value as string;
					if (o365ValueAsString != null)
					{
						return AreValuesEqual(onPremiseValue as string, o365ValueAsString);
					}
				}

				{
					string[] o365ValueAsArr = o365Value as string[];
					if (o365ValueAsArr != null)
					{
						string[] onPremiseValueAsArr = onPremiseValue as string[];
						// A missing on-premises array equals only an empty Exchange array.
						if (onPremiseValueAsArr == null)
							return o365ValueAsArr.Length == 0;
						return AreValuesEqual(onPremiseValueAsArr, o365ValueAsArr);
					}
				}

				// For any other type pair the values count as equal only when both are null.
				if (onPremiseValue == null && o365Value == null)
				{
					return true;
				}

				return false;
			}

			private static bool AreValuesEqual(string[] onPremiseValue, string[] o365Value)
			{
				// With equal lengths, order and repetition are ignored: {"a","b"} equals
				// {"b","a"}, while {"a","a"} does not equal {"a","b"}.
				if (onPremiseValue.Length != o365Value.Length)
					return false;

				HashSet<string> onPremiseValueAsSet = new HashSet<string>(onPremiseValue, StringComparer.Ordinal);
				return onPremiseValueAsSet.SetEquals(o365Value);
			}

			private static bool AreValuesEqual(string onPremiseValue, string o365Value)
			{
				// Null and empty are the same here, so null on-premises and "" in Exchange compare
				// equal; non-empty values must match exactly and case-sensitively.
				if (string.IsNullOrEmpty(onPremiseValue) ||
					string.IsNullOrEmpty(o365Value))
				{
					return string.IsNullOrEmpty(onPremiseValue) && string.IsNullOrEmpty(o365Value);
				}

				return StringComparer.Ordinal.Equals(onPremiseValue, o365Value);
			}
		}

		/// <summary>
		/// Matches users through their Exchange Online account. After the normal lookup, a licensed
		/// user that has no mailbox yet is marked MailboxNotReady.
		/// </summary>
		private class UserPropertiesFetcher : PropertiesFetcher
		{
			private O365AccountInfo accountInfo;
			/// <summary>
			/// Separate from accountInfo so that a null lookup result is cached too and not fetched
			/// again.
			/// </summary>
			private bool accountInfoFetched;

			public UserPropertiesFetcher(StampPropertiesContext context)
				: base(context)
			{
			}

			public override void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				base.FetchProperties(commandExecutor);

				// Only types that show no mailbox are upgraded; MailboxEnabled from Exchange is
				// kept.
				if (Context.StampingProperties.RecipientType == null ||
					Context.StampingProperties.RecipientType == O365RecipientType.None ||
					Context.StampingProperties.RecipientType == O365RecipientType.MailEnabled)
				{
					if (AccountInfo != null && AccountInfo.HasLicenseWithExchange())
					{
						// The account has a license that includes Exchange but no mailbox yet;
						// details are cleared because no mailbox kind is known.
						Context.StampingProperties.RecipientType = O365RecipientType.MailboxNotReady;
						Context.StampingProperties.RecipientTypeDetails = null;
					}
				}
			}

			protected override RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				var orgPerson = GetUserByIdentity(identity, commandExecutor);
				if (orgPerson == null)
					return null;

				return new RecipientInfo(orgPerson.RecipientType, orgPerson.RecipientTypeDetails);
			}

			protected override void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor)
			{
				// Set before anything else so that a user without an account, or without an
				// Exchange user, ends as None.
				Context.StampingProperties.RecipientType = O365RecipientType.None;
				O365AccountInfo accountInfo = this.AccountInfo;
				if (accountInfo == null)
					return;
				
				// Users are matched by their account's object id, not by name, so there is no
				// ambiguity check.
				var orgPerson = GetUserByIdentity(accountInfo.ObjectId.ToString("D", CultureInfo.InvariantCulture), commandExecutor);
				if (orgPerson != null)
				{
					Context.StampingProperties.ExchangeObjectId = orgPerson.Guid;
					Context.StampingProperties.RecipientType = O365ExchangePropertiesStamper.PropertiesFetcher.ConvertToO365RecipientType(orgPerson.RecipientType);
					Context.StampingProperties.RecipientTypeDetails = O365ExchangePropertiesStamper.PropertiesFetcher.ConvertToO365RecipientTypeDetails(orgPerson.RecipientTypeDetails);
				}
			}

			private O365AccountInfo AccountInfo
			{
				get
				{
					// Looked up at most once per fetcher, since both FetchProperties and
					// FetchPropertiesWithoutObjectId may need it.
					if (!accountInfoFetched)
					{
						var accountInfoProvider = new O365AccountInfoProvider(O365ApiFactory.Instance, Context.AssociatedTenant);
						var onPremiseObjectPropertyAccessor = new AdmObjectPropertyAccessor(Context.TargetObject);
						accountInfo = accountInfoProvider.GetO365Account(onPremiseObjectPropertyAccessor);
						accountInfoFetched = true;
					}

					return accountInfo;
				}
			}

			private static OrgPersonPresentationObjectPropertySet GetUserByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var getUserCommand = new GetUserCommand();
					getUserCommand.Identity = identity;

					// The first result is used; an empty result means no match.
					commandExecutor.Execute(getUserCommand);

					var resultObjects = getUserCommand.GetResultObjects();
					if (resultObjects.Count == 0)
						return null;

					return resultObjects[0];
				}
				catch (RemoteException e)
				{
					// A remote "not found" error is reported as null so callers treat it like an
					// empty result; any other remote error propagates and makes StampProperties
					// clear the type.
					if (e.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(e.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
					{
						return null;
					}
					
					throw;
				}
			}
		}

		private class ContactPropertiesFetcher : PropertiesFetcher
		{
			/// <summary>
			/// Pairs each on-premises contact attribute with the Exchange contact property it must
			/// equal for a candidate to count as a match.
			/// </summary>
			static readonly Dictionary<string, string> propertieToCompare = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{ "l", "City" },
				{ "company", "Company" },
				{ "department", "Department" },
				{ "displayName", "DisplayName" },
				{ "facsimileTelephoneNumber", "Fax" },
				{ "givenName", "FirstName" },
				{ "homePhone", "HomePhone" },
				{ "initials", "Initials" },
				{ "sn", "LastName" },
				{ "mobile", "MobilePhone" },
				{ "info", "Notes" },
				{ "physicalDeliveryOfficeName", "Office" },
				{ "otherFacsimileTelephoneNumber", "OtherFax" },
				{ "otherHomePhone", "OtherHomePhone" },
				{ "otherTelephone", "OtherTelephone" },
				{ "pager", "Pager" },
				{ "telephoneNumber", "Phone" },
				{ "postalCode", "PostalCode" },
				{ "displayNamePrintable", "SimpleDisplayName" },
				{ "st", "StateOrProvince" },
				{ "streetAddress", "StreetAddress" },
				{ "title", "Title" },
				{ "wWWHomePage", "WebPage" }
			};

			public ContactPropertiesFetcher(StampPropertiesContext context)
				: base(context)
			{
			}

			public override void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				((IADs)Context.TargetObject).GetInfoEx(new string[] { "targetAddress", "mail" }, 0);
				// A contact with neither targetAddress nor mail cannot be an Exchange Online mail
				// contact, so nothing is queried.
				if (String.IsNullOrEmpty(GetExternalProxyAddress((IADsPropertyList)Context.TargetObject)))
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = O365RecipientType.None;
					return;
				}

				// Reached only when an external address exists; the base then checks the stored id
				// or searches by name.
				base.FetchProperties(commandExecutor);
			}

			protected override RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				OrgPersonPresentationObjectPropertySet mailEnabledContact = GetContactByIdentity(identity, commandExecutor);
				if (mailEnabledContact == null)
					return null;

				return new RecipientInfo(mailEnabledContact.RecipientType, mailEnabledContact.RecipientTypeDetails);
			}

			protected override void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor)
			{
				OrgPersonPresentationObjectPropertySet contact = null;

				// mailNickname is tried first; if it gives no unique match, the search falls back
				// to the name.
				var mailNickname = AdsiHelper.GetAttributeValue<string>(Context.TargetObject, "mailNickname", null);
				if (!String.IsNullOrEmpty(mailNickname))
				{
					contact = SelectAssociatedContact(GetContactsByNames(mailNickname, commandExecutor), Context, commandExecutor);
				}

				if (contact == null)
				{
					var cn = Context.TargetObject.ObjectInfo.DN.Leaf.Value;
					var adsiContacts = GetContactsByNames(cn, commandExecutor);
					// The retry with underscores happens only when the name with spaces returns no
					// contacts at all, e.g. "Sales Team" is searched again as "Sales_Team".
					if (adsiContacts.Count == 0 && cn.IndexOf(' ') >= 0)
					{
						cn = cn.Replace(' ', '_');
						adsiContacts = GetContactsByNames(cn, commandExecutor);
					}

					contact = SelectAssociatedContact(adsiContacts, Context, commandExecutor);
				}

				// A single matching contact is stored; otherwise the id is cleared and the type
				// set to None.
				if (contact != null)
				{
					Context.StampingProperties.ExchangeObjectId = contact.Guid;
					Context.StampingProperties.RecipientType = O365ExchangePropertiesStamper.PropertiesFetcher.ConvertToO365RecipientType(contact.RecipientType);
					Context.StampingProperties.RecipientTypeDetails = O365ExchangePropertiesStamper.PropertiesFetcher.ConvertToO365RecipientTypeDetails(contact.RecipientTypeDetails);
				}
				else
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = O365RecipientType.None;
				}
			}

			/// <summary>
			/// Loads every compared attribute, the 15 custom attributes, mail and targetAddress in
			/// one GetInfoEx call, then keeps only contacts that pass every check in turn; the
			/// cheap checks come before the extra Exchange and directory queries.
			/// </summary>
			private static OrgPersonPresentationObjectPropertySet SelectAssociatedContact(ReadOnlyCollection<OrgPersonPresentationObjectPropertySet> contacts, StampPropertiesContext context, IPowerShellCommandExecutor commandExecutor)
			{
				List<string> onPremAttributesToLoad = new List<string>();
				onPremAttributesToLoad.AddRange(propertieToCompare.Keys);
				for (int i = 1; i <= 15; i++)
				{
					onPremAttributesToLoad.Add(AdmExchangeCustomAttributes.GetCustomAttributeName(i));
				}
				onPremAttributesToLoad.Add("mail");
				onPremAttributesToLoad.Add("targetAddress");

				((IADs)context.TargetObject).GetInfoEx(onPremAttributesToLoad.ToArray(), 0);
				IADsPropertyList onPremPropertyList = (IADsPropertyList)context.TargetObject;

				string externalProxyAddress = GetExternalProxyAddress(onPremPropertyList);
				// Without an external address no candidate could pass the address check, so the
				// search stops early.
				if (string.IsNullOrEmpty(externalProxyAddress))
					return null;

				var selectedContacts = new List<OrgPersonPresentationObjectPropertySet>(contacts.Count);
				foreach (var contact in contacts)
				{
					// Name searches can also return non-contact recipients, which are ignored.
					if (contact.RecipientType != RecipientType.MailContact)
						continue;

					if (!AreSimilar(onPremPropertyList, contact, propertieToCompare))
						continue;

					MailEnabledPersonPropertySet o365MailEnabledContact = GetMailEnabledContact(contact.Guid, commandExecutor);
					if (o365MailEnabledContact == null)
						continue;

					// The stored external address has to match Exchange's ExternalEmailAddress;
					// case is ignored, including in the prefix.
					if (!StringComparer.OrdinalIgnoreCase.Equals(externalProxyAddress, o365MailEnabledContact.ExternalEmailAddress))
						continue;

					if (!AreCustomAttributesSame(onPremPropertyList, o365MailEnabledContact))
						continue;

					if (DoesExtendingObjectWithSameIdExist(contact.Guid, context))
						continue;

					selectedContacts.Add(contact);
				}

				// Zero matches give null, more than one throws so no object is guessed, and
				// exactly one is returned.
				if (selectedContacts.Count == 0)
					return null;

				if (selectedContacts.Count > 1)
				{
					// There could be more than one O365 objects with exactly the same attributes
					var o365ObjectNames = selectedContacts.ConvertAll(x => x.Name);
					throw new DirectoryComException(BuildAmbiguousMatchErrorMessage(context.TargetObject, o365ObjectNames), ComHresult.FromWin32(8245));
				}

				return selectedContacts[0];
			}

			private static string GetExternalProxyAddress(IADsPropertyList propertyList)
			{
				// targetAddress wins; otherwise mail is prefixed, e.g. a mail value of x gives
				// "SMTP:x"; with neither, null is returned.
				string targetAddress = AdsiHelper.GetAttributeValue<string>(propertyList, "targetAddress", null);
				if (!string.IsNullOrEmpty(targetAddress))
					return targetAddress;

				string mail = AdsiHelper.GetAttributeValue<string>(propertyList, "mail", null);
				if (!string.IsNullOrEmpty(mail))
					return "smtp".ToUpperInvariant() + ":" + mail;

				return null;
			}

			private static OrgPersonPresentationObjectPropertySet GetContactByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var getContactCommand = new GetContactCommand();
					getContactCommand.Identity = identity;

					commandExecutor.Execute(getContactCommand);

					var resultObjects = getContactCommand.GetResultObjects();
					if (resultObjects.Count == 0)
						return null;

					return resultObjects[0];
				}
				catch (RemoteException exception)
				{
					if (exception.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(exception.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
						return null;
					throw;
				}
			}

			/// <summary>
			/// The -like pattern with a trailing * does a prefix match, so names that merely start
			/// with the value are returned as well and must be filtered afterwards.
			/// </summary>
			private static ReadOnlyCollection<OrgPersonPresentationObjectPropertySet> GetContactsByNames(string name, IPowerShellCommandExecutor commandExecutor)
			{
				var getContactCommand = new GetContactCommand();
				// The name is encoded before it is placed inside the single-quoted filter text.
				getContactCommand.Filter = String.Format(CultureInfo.InvariantCulture
					, @"Name -like '{0}*'", PowerShellHelper.EncodeString(name));
				commandExecutor.Execute(getContactCommand);

				return getContactCommand.GetResultObjects();
			}

			private static MailEnabledPersonPropertySet GetMailEnabledContact(Guid objectId, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var getMailContactCommand = new GetMailContactCommand();
					getMailContactCommand.Identity = objectId.ToString("D", CultureInfo.InvariantCulture);
					commandExecutor.Execute(getMailContactCommand);

					// The cast assumes that Get-MailContact results are mail-enabled person
					// property sets.
					return (MailEnabledPersonPropertySet)getMailContactCommand.ResultPropertySet;
				}
				catch (RemoteException exception)
				{
					// A missing mail contact yields null, and the candidate is then skipped rather
					// than failing the run.
					if (exception.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(exception.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
						return null;
					throw;
				}
			}
		}

		private class GroupPropertiesFetcher : PropertiesFetcher
		{
			/// <summary>
			/// Groups are compared only by display name, plus the custom attributes checked in
			/// SelectAssociatedGroup.
			/// </summary>
			static readonly Dictionary<string, string> propertieToCompare = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{ "displayName", "DisplayName" },
			};

			public GroupPropertiesFetcher(StampPropertiesContext context)
				: base(context)
			{ }

			public override void FetchProperties(IPowerShellCommandExecutor commandExecutor)
			{
				((IADs)Context.TargetObject).GetInfoEx(new string[] { "proxyAddresses", "mail" }, 0);
				// Groups with neither mail nor proxyAddresses are treated as having no Exchange
				// Online counterpart.
				if (!DoesGroupHaveEmailAddress((IADsPropertyList)Context.TargetObject))
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = O365RecipientType.None;
					return;
				}

				base.FetchProperties(commandExecutor);
			}

			protected override RecipientInfo FetchRecipientInfoByIdentity(string identity, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var getGroupCommand = new GetGroupCommand();
					getGroupCommand.Identity = identity;
					commandExecutor.Execute(getGroupCommand);

					var resultObjects = getGroupCommand.GetResultObjects();
					if (resultObjects.Count == 0)
						return null;

					return new RecipientInfo(resultObjects[0].RecipientType, resultObjects[0].RecipientTypeDetails);
				}
				catch (RemoteException exception)
				{
					if (exception.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(exception.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
						return null;
					throw;
				}
			}

			protected override void FetchPropertiesWithoutObjectId(IPowerShellCommandExecutor commandExecutor)
			{
				// Groups are searched only by the leaf value of their DN, with no retry, which
				// differs from contacts.
				var group = SelectAssociatedGroup(GetGroupsByName(Context.TargetObject.ObjectInfo.DN.Leaf.Value, commandExecutor), Context, commandExecutor);
				if (group != null)
				{
					Context.StampingProperties.ExchangeObjectId = group.Guid;
					Context.StampingProperties.RecipientType = O365ExchangePropertiesStamper.PropertiesFetcher.ConvertToO365RecipientType(group.RecipientType);
					Context.StampingProperties.RecipientTypeDetails = O365ExchangePropertiesStamper.PropertiesFetcher.ConvertToO365RecipientTypeDetails(group.RecipientTypeDetails);
				}
				else
				{
					Context.StampingProperties.ExchangeObjectId = null;
					Context.StampingProperties.RecipientType = O365RecipientType.None;
				}
			}

			private static ReadOnlyCollection<WindowsGroupPropertySet> GetGroupsByName(string name, IPowerShellCommandExecutor commandExecutor)
			{
				var getGroupCommand = new GetGroupCommand();
				getGroupCommand.Filter = String.Format(CultureInfo.InvariantCulture
					, @"Name -like '{0}*'", PowerShellHelper.EncodeString(name));
				commandExecutor.Execute(getGroupCommand);

				return getGroupCommand.GetResultObjects();
			}

			/// <summary>
			/// Loads displayName, the 15 custom attributes and groupType together, then filters
			/// candidates by type, display name, existence as a distribution group, custom
			/// attributes and existing association.
			/// </summary>
			private static WindowsGroupPropertySet SelectAssociatedGroup(ReadOnlyCollection<WindowsGroupPropertySet> groups, StampPropertiesContext context, IPowerShellCommandExecutor commandExecutor)
			{
				List<string> onPremAttributesToLoad = new List<string>();
				onPremAttributesToLoad.AddRange(propertieToCompare.Keys);
				for (int i = 1; i <= 15; i++)
				{
					onPremAttributesToLoad.Add(AdmExchangeCustomAttributes.GetCustomAttributeName(i));
				}
				onPremAttributesToLoad.Add("groupType");

				((IADs)context.TargetObject).GetInfoEx(onPremAttributesToLoad.ToArray(), 0);
				IADsPropertyList onPremPropertyList = (IADsPropertyList)context.TargetObject;

				var selectedGroups = new List<WindowsGroupPropertySet>(groups.Count);
				foreach (var group in groups)
				{
					int groupType = AdsiHelper.GetAttributeValue<int>(onPremPropertyList, "groupType", 0);
					// When the top bit (0x80000000) of groupType is set, only mail universal
					// security groups qualify; otherwise only mail universal distribution groups
					// do. A missing groupType reads as 0.
					if ((groupType & unchecked((int)0x80000000)) != 0)
					{
						if (group.RecipientType != RecipientType.MailUniversalSecurityGroup)
						{
							continue;
						}
					}
					else
					{
						if (group.RecipientType != RecipientType.MailUniversalDistributionGroup)
							continue;
					}

					if (!AreSimilar(onPremPropertyList, group, propertieToCompare))
						continue;

					MailEnabledGroupPropertySet o365MailEnabledGroup = GetMailEnabledGroup(group.Guid, commandExecutor);
					if (o365MailEnabledGroup == null)
						continue;

					if (!AreCustomAttributesSame(onPremPropertyList, o365MailEnabledGroup))
						continue;

					if (DoesExtendingObjectWithSameIdExist(group.Guid, context))
						continue;

					selectedGroups.Add(group);
				}

				// As for contacts, zero matches give null and more than one match throws with all
				// candidate names.
				if (selectedGroups.Count == 0)
					return null;

				if (selectedGroups.Count > 1)
				{
					// There could be more than one O365 objects with exactly the same attributes
					var o365ObjectNames = selectedGroups.ConvertAll(x => x.Name);
					throw new DirectoryComException(BuildAmbiguousMatchErrorMessage(context.TargetObject, o365ObjectNames), ComHresult.FromWin32(8245));
				}

				return selectedGroups[0];
			}

			private static MailEnabledGroupPropertySet GetMailEnabledGroup(Guid guid, IPowerShellCommandExecutor commandExecutor)
			{
				try
				{
					var getDistributionGroupCommand = new GetDistributionGroupCommand();
					getDistributionGroupCommand.Identity = guid.ToString("D", CultureInfo.InvariantCulture);
					commandExecutor.Execute(getDistributionGroupCommand);

					// The cast assumes Get-DistributionGroup returns a mail-enabled group property
					// set.
					return (MailEnabledGroupPropertySet)getDistributionGroupCommand.ResultPropertySet;
				}
				catch (RemoteException exception)
				{
					if (exception.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(exception.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
						return null;
					throw;
				}
			}

			private static bool DoesGroupHaveEmailAddress(IADsPropertyList targetObjectAsPropList)
			{
				// Relies on the property cache filled by FetchProperties just before; presence of
				// either attribute is enough.
				return AdmPropertyList.IsEntryInCache(targetObjectAsPropList, "mail")
					|| AdmPropertyList.IsEntryInCache(targetObjectAsPropList, "proxyAddresses");
			}
		}

		/// <summary>
		/// Used to pass around recipient information from the Exchange server.
		/// Provides just enough information so we don't have to use the whole property sets.
		/// </summary>
		protected class RecipientInfo
		{
			/// <summary>
			/// Both values come straight from Exchange and are converted only in the base
			/// FetchProperties.
			/// </summary>
			private RecipientType recipientType;
			private PSRecipientTypeDetails recipientTypeDetails;

			public RecipientInfo(RecipientType recipientType, PSRecipientTypeDetails recipientTypeDetails)
			{
				this.recipientType = recipientType;
				this.recipientTypeDetails = recipientTypeDetails;
			}

			public RecipientType RecipientType
			{
				get { return recipientType; }
			}

			public PSRecipientTypeDetails RecipientTypeDetails
			{
				get { return recipientTypeDetails; }
			}
		}
	}
}
