/*
 * Converts between directory object references and identifiers used by the cloud Exchange
 * organization, in both directions. Outbound, the shared base converter turns a reference into a
 * well-known keyword, a SID string or a stamped Exchange object GUID, after checking that the
 * object belongs to the operation's tenant. Inbound, the recipient and principal converters run
 * filtered Get-* cmdlets through a paging executor, then look up extending objects whose
 * adm-O365ExchangeObjectId matches each returned GUID. Replicated objects get GUID- or SID-based
 * references. The rest get custom-ID references that carry a synthetic search result. Results are
 * written only into keys already present in the inherited ResolvingMap, so a name that is not
 * already in the map is never resolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters
{
	/// <summary>
	/// Creates one new converter per call and passes each the same four collaborators it was built
	/// with, plus the operation and credential supplied for that call.
	/// </summary>
	internal class O365AdmObjectReferenceConverterFactory : AdmObjectReferenceConverterFactory
	{
		/// <summary>
		/// These four fields are never used by the factory itself; they are only passed through to
		/// each converter it creates.
		/// </summary>
		private IPowerShellCommandExecutorFactory commandExecutorFactory;
		private IExtendingObjectFetcher extendingObjectFetcher;
		private IO365ExchangePropertiesStamper propertiesStamper;
		private IO365TenantManager tenantManager;

		/// <summary>
		/// Parameterless form that wires the process-wide command executor factory and tenant
		/// manager instances together with fresh fetcher and stamper objects.
		/// </summary>
		public O365AdmObjectReferenceConverterFactory()
			: this (O365ExchangePowerShellCommandExecutorFactory.Singleton, new ExtendingObjectFetcher(),
				new O365ExchangePropertiesStamper(), O365TenantManager.Instance)
		{
		}

		/// <summary>
		/// Accepts every collaborator from the caller, so substitutes can be passed in place of the
		/// default singletons.
		/// </summary>
		public O365AdmObjectReferenceConverterFactory(
			IPowerShellCommandExecutorFactory commandExecutorFactory, IExtendingObjectFetcher extendingObjectFetcher,
			IO365ExchangePropertiesStamper propertiesStamper, IO365TenantManager tenantManager)
			: base()
		{
			this.commandExecutorFactory = commandExecutorFactory;
			this.extendingObjectFetcher = extendingObjectFetcher;
			this.propertiesStamper = propertiesStamper;
			this.tenantManager = tenantManager;
		}

		/// <summary>
		/// Returns the recipient converter, which resolves names, GUIDs and legacy Exchange DNs
		/// through Get-Recipient and the related mail cmdlets.
		/// </summary>
		public override IAdmObjectReferenceConverter CreateObjectReferenceProvider(
			Daldalio.Adaxes.Adsi.Exchange.Operations.ExchangeOperation operation, NetworkCredential credential)
		{
			return new O365RecipientIdConverter(
				commandExecutorFactory, extendingObjectFetcher, propertiesStamper, tenantManager,
				operation, credential);
		}

		/// <summary>
		/// Returns the principal converter, which resolves well-known accounts, users and groups,
		/// and prefers SID-based references for replicated objects.
		/// </summary>
		public override IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(
			ExchangeOperation operation, NetworkCredential credential)
		{
			return new O365PrincipalIdNameConverter(
				commandExecutorFactory, extendingObjectFetcher, propertiesStamper, tenantManager,
				operation, credential);
		}

		/// <summary>
		/// Holds the outbound conversion logic and the collaborators shared by both converters;
		/// subclasses add the inbound ConvertAllToObjectReferences logic and may tighten validation
		/// through ValidateAdmObjectReference.
		/// </summary>
		private abstract class O365AdmObjectReferenceConverterBase : AdmObjectReferenceConverter
		{
			/// <summary>
			/// Both values are Win32 codes. They are compared against, or raised as, HRESULTs
			/// through ComHresult.FromWin32, never as raw numbers.
			/// </summary>
			private const int ErrorO365DeletedObject = 8240;
			private const int ErrorO365ObjectNotAssociatedWithTenant = 8245;

			private IPowerShellCommandExecutorFactory commandExecutorFactory;
			private IExtendingObjectFetcher extendingObjectFetcher;
			private IO365ExchangePropertiesStamper propertiesStamper;
			private IO365TenantManager tenantManager;
			/// <summary>
			/// Supplies the Exchange organization. The outbound path casts it to
			/// O365ExchangeOrganization, and the inbound paths pass it to the command executor
			/// factory.
			/// </summary>
			private ExchangeOperation operation;
			private NetworkCredential credential;

			protected O365AdmObjectReferenceConverterBase(
				IPowerShellCommandExecutorFactory commandExecutorFactory, IExtendingObjectFetcher extendingObjectFetcher,
				IO365ExchangePropertiesStamper propertiesStamper, IO365TenantManager tenantManager,
				ExchangeOperation operation, NetworkCredential credential)
			{
				this.commandExecutorFactory = commandExecutorFactory;
				this.extendingObjectFetcher = extendingObjectFetcher;
				this.propertiesStamper = propertiesStamper;
				this.tenantManager = tenantManager;
				this.operation = operation;
				this.credential = credential;
			}

			/// <summary>
			/// The checks run in a fixed order: null, configuration references, explicit unknown
			/// IDs, well-known SIDs, then binding and tenant checks. Each earlier check returns
			/// without touching the directory, so only ordinary references cost a bind and possibly
			/// a stamping call.
			/// </summary>
			public override string ConvertToApiSpecificObjectId(
				AdmObjectReference objectReference, ConversionType type)
			{
				if (objectReference == null)
				{
					return null;
				}

				if (objectReference is AdmExchangeConfigurationObjectReference)
				{
					// Workaround. In fact an AdmExchangeConfigurationObjectReference is a more
					// restricted AdmObjectReference, therefore it can be used for the objects
					// hosted in a cloud directory service. 

					return base.ConvertToApiSpecificObjectId(objectReference, ConversionType.General);
				}

				// An UnknownObjectId is returned unchanged, with no bind and no tenant check.
				if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
				{
					return objectReference.UnknownObjectId;
				}

				// A SID is tested only for the well-known cases. Any other SID falls through to
				// the bind below, like a reference without a SID.
				if (!string.IsNullOrEmpty(objectReference.ObjectSid))
				{
					Sid sid = new Sid(objectReference.ObjectSid);

					// The World SID maps to the keyword "Anonymous", and the This Organization SID
					// below maps to "Default". Neither reaches the bind.
					if (sid.IsWellKnown(WellKnownSidType.WorldSid))
					{
						return "Anonymous";
					}

					if (sid.IsWellKnown(WellKnownSidType.ThisOrganizationSid))
					{
						return "Default";
					}

					// Other well-known principals are sent as their SID string, because they are
					// not tenant objects and have no stamped Exchange object ID.
					if (WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
					{
						return objectReference.ObjectSid;
					}
				}

				// This cast throws InvalidCastException if the operation targets a different kind
				// of organization. The converters therefore require a cloud organization.
				O365ExchangeOrganization o365Organization = (O365ExchangeOrganization)this.operation.ExchangeOrganization;

				IAdmObject obj;
				try
				{
					// A null result from the bind yields null, not an exception. Only a
					// COMException leads into the deleted-object fallback.
					obj = AdmObjectBinder.BindToObject(objectReference, (ClientContext)null, false, new string[0]);

					if (obj == null)
					{
						return null;
					}
				}
				catch (COMException comEx)
				{
					// When the bind fails with the deleted-object code, the stamped data on the
					// extending object may still give the Exchange GUID. If that lookup returns
					// nothing usable, the original exception is rethrown.
					if (comEx.HResult == ComHresult.FromWin32(ErrorO365DeletedObject))
					{
						string result = this.ConvertToApiSpecificObjectIdDeletedObj(objectReference, o365Organization);

						if (!string.IsNullOrEmpty(result))
						{
							return result;
						}
					}

					// A bare throw keeps the original COMException and its stack, so callers see
					// the bind failure and not the failed fallback.
					throw;
				}

				// A missing tenant association and an association with a different tenant are
				// treated the same way: both raise the not-associated error with the object name
				// and the organization's tenant name.
				O365Tenant objectTenant = this.tenantManager.GetAssociatedTenant(obj);

				if (objectTenant == null || objectTenant.Id != o365Organization.Tenant.Id)
				{
					throw new DirectoryComException(
						string.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorObjectNotAssociatedWithTenantTemplate,
							ObjectNameHelper.GetObjectNameForErrorMessage((IADs)obj),
							o365Organization.Tenant.Name),
						ComHresult.FromWin32(ErrorO365ObjectNotAssociatedWithTenant));
				}

				// The stamped data is refreshed when it was recorded for another tenant, lacks an
				// Exchange GUID, or lacks a known recipient type. Otherwise the cached values are
				// used without a remote call.
				O365StampingProperties stampingProperties = new O365StampingProperties(obj);

				if (stampingProperties.LastKnownAssociatedTenantId != o365Organization.Tenant.Id
					|| stampingProperties.ExchangeObjectId == null
					|| stampingProperties.RecipientType == null
					|| stampingProperties.RecipientType == RecipientType.Unknown)
				{
					this.propertiesStamper.StampProperties(obj, o365Organization.Tenant);
					// Reload after stamping so that the checks below see the values the stamper
					// just wrote and not the stale ones.
					stampingProperties.Load(obj);
				}

				// If the GUID is still missing after a fresh stamp, the object is treated as
				// absent from the cloud organization. This reuses the not-associated error code
				// with the not-found message.
				if (stampingProperties.ExchangeObjectId == null)
				{
					throw new DirectoryComException(
						string.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorObjectNotFoundInO365Template,
							ObjectNameHelper.GetObjectNameForErrorMessage((IADs)obj)),
						ComHresult.FromWin32(ErrorO365ObjectNotAssociatedWithTenant));
				}

				// The base hook accepts everything. The recipient converter overrides it to reject
				// objects whose recipient type is missing or Unknown.
				this.ValidateAdmObjectReference(obj, stampingProperties);

				// A Guid formatted with an empty format string gives the same hyphenated "D" form
				// that the deleted-object path produces explicitly.
				return stampingProperties.ExchangeObjectId.Value.ToString(string.Empty, CultureInfo.InvariantCulture);
			}

			protected IPowerShellCommandExecutorFactory CommandExecutorFactory
			{
				get { return this.commandExecutorFactory; }
			}

			protected IExtendingObjectFetcher ExtendingObjectFetcher
			{
				get { return this.extendingObjectFetcher; }
			}

			protected Configuration.ExchangeOrganization Organization
			{
				get { return this.operation.ExchangeOrganization; }
			}

			protected NetworkCredential Credential
			{
				get { return this.credential; }
			}

			/// <summary>
			/// Runs after the Exchange GUID is known to be present. Throwing here stops the
			/// conversion before an ID is returned.
			/// </summary>
			protected virtual void ValidateAdmObjectReference(
				IAdmObject referencedObject, O365StampingProperties referencedObjectStampingProperties)
			{
			}

			/// <summary>
			/// Adds userPrincipalName and mail only when they are non-empty and not already
			/// present. For example, a mail value taken earlier from PrimarySmtpAddress wins over
			/// WindowsEmailAddress.
			/// </summary>
			protected static void PopulateUserSpecificProperties(
				AdmSearchResult searchResult, UserPropertySet user)
			{
				if (!String.IsNullOrEmpty(user.UserPrincipalName) &&
					!searchResult.Properties.Contains("userPrincipalName"))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.UserPrincipalName));
				}

				if (!String.IsNullOrEmpty(user.WindowsEmailAddress) &&
					!searchResult.Properties.Contains("mail"))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"mail",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.WindowsEmailAddress));
				}
			}

			/// <summary>
			/// Stores a recipient-type-details value only for the six mail-enabled types listed.
			/// Any other type, including plain User, Contact or Group, leaves the attribute out.
			/// </summary>
			protected static void AddRecipientTypeDetailsAttribute(
				AdmSearchResult searchResult, RecipientType recipientType)
			{
				long recipientTypeDetailsBits = 0;
				switch (recipientType)
				{
					case RecipientType.UserMailbox:
						recipientTypeDetailsBits = 1;
					break;

					case RecipientType.MailUser:
						recipientTypeDetailsBits = 128;
					break;

					case RecipientType.MailContact:
						recipientTypeDetailsBits = 64;
					break;

					case RecipientType.MailUniversalDistributionGroup:
						recipientTypeDetailsBits = 256;
					break;

					case RecipientType.MailUniversalSecurityGroup:
						recipientTypeDetailsBits = 1024;
					break;

					case RecipientType.MailNonUniversalGroup:
						recipientTypeDetailsBits = 512;
					break;
				}

				if (recipientTypeDetailsBits != 0)
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"msExchRecipientTypeDetails", ADSTYPEENUM.ADSTYPE_LARGE_INTEGER, recipientTypeDetailsBits));
				}
			}

			/// <summary>
			/// Returns null, so the caller rethrows, when the reference has no GUID, no extending
			/// object exists, or the stamped data is stale or incomplete. No restamp is tried,
			/// because the object could not be bound.
			/// </summary>
			private string ConvertToApiSpecificObjectIdDeletedObj(
				AdmObjectReference objectReference, O365ExchangeOrganization o365Organization)
			{
				if (String.IsNullOrEmpty(objectReference.ObjectGuid))
				{
					return null;
				}

				AdmSearchResult searchResult = this.extendingObjectFetcher.FetchExtendingObject(
					new Guid(objectReference.ObjectGuid),
					O365StampingProperties.RequiredProperties);

				if (searchResult == null)
				{
					return null;
				}

				O365StampingProperties stampingProperties = new O365StampingProperties(searchResult);

				if (stampingProperties.LastKnownAssociatedTenantId != o365Organization.Tenant.Id
					|| stampingProperties.ExchangeObjectId == null
					|| stampingProperties.RecipientType == null
					|| stampingProperties.RecipientType == RecipientType.Unknown)
				{
					return null;
				}

				return stampingProperties.ExchangeObjectId.Value.ToString("D", CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Resolves recipient identities. Names and GUIDs go through Get-Recipient first, and any
		/// entries still unresolved that look like legacy Exchange DNs go through the mailbox, mail
		/// user, contact and group cmdlets.
		/// </summary>
		private class O365RecipientIdConverter : O365AdmObjectReferenceConverterBase
		{
			public O365RecipientIdConverter(
				IPowerShellCommandExecutorFactory commandExecutorFactory, IExtendingObjectFetcher extendingObjectFetcher,
				IO365ExchangePropertiesStamper propertiesStamper, IO365TenantManager tenantManager,
				ExchangeOperation operation, NetworkCredential credential)
				: base(
					commandExecutorFactory, extendingObjectFetcher, propertiesStamper, tenantManager,
					operation, credential)
			{
			}

			/// <summary>
			/// The legacy-DN pass only sees entries the first pass left null, so a value that
			/// matches both a name and a legacy DN is resolved by the name match.
			/// </summary>
			public override void ConvertAllToObjectReferences()
			{
				List<string> unresolvedNames = this.GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
				{
					return;
				}

				this.ConvertNamesAndGuidsToObjectReferences(unresolvedNames);

				// The set is created only when needed and compares case-insensitively. Later,
				// entries are removed from it as cmdlets return matching recipients.
				HashSet<string> legacyExchangeDNsLike = null;
				foreach (KeyValuePair<string, AdmObjectReference> entry in this.ResolvingMap)
				{
					if (entry.Value == null && AdmObjectReferenceConverter.IsLegacyExchangeDNLike(entry.Key))
					{
						if (legacyExchangeDNsLike == null)
						{
							legacyExchangeDNsLike = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
						}
						legacyExchangeDNsLike.Add(entry.Key);
					}
				}

				if (legacyExchangeDNsLike == null)
				{
					return;
				}

				this.ConvertLegacyExchangeDNsToObjectReferences(legacyExchangeDNsLike);
			}

			/// <summary>
			/// Adds one rule to the base check: the object must have a recipient type that is
			/// neither missing nor Unknown, otherwise NotExchangeRecipientException is raised.
			/// </summary>
			protected override void ValidateAdmObjectReference(
				IAdmObject referencedObject, O365StampingProperties referencedObjectStampingProperties)
			{
				base.ValidateAdmObjectReference(referencedObject, referencedObjectStampingProperties);

				if (referencedObjectStampingProperties.RecipientType == null
					|| referencedObjectStampingProperties.RecipientType == RecipientType.Unknown)
				{
					throw new NotExchangeRecipientException(
						string.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorObjIsNotO365RecipientTemplate,
							ObjectNameHelper.GetObjectNameForErrorMessage((IADs)referencedObject)));
				}
			}

			/// <summary>
			/// Replicated recipients get a reference by their directory GUID. Non-replicated users
			/// get a search result enriched by Get-User, and every other leftover gets a search
			/// result built from the Get-Recipient data alone.
			/// </summary>
			private void ConvertNamesAndGuidsToObjectReferences(List<string> unresolvedNames)
			{
				Dictionary<Guid, Exchange.PowerShellApi.Commands.ReducedRecipientPropertySet> o365Guid2RecipientMap;

				IPowerShellCommandExecutor commandExecutor = this.CommandExecutorFactory.CreateExecutor(this.Organization, this.Credential);
				NameOrGuidFilterBuilder filterBuilder = new NameOrGuidFilterBuilder();
				// The using block disposes the executor once the remote query finishes, before the
				// directory lookups below run.
				using (commandExecutor)
				{
					// The get-recipient cmdlet should by default be smart enough to accept both
					// exchangeObjectId and user names.

					GetExchangeObjectCommandExecutor<GetRecipientCommand, ReducedRecipientPropertySet> generalCommandExecutor =
						new GetExchangeObjectCommandExecutor<GetRecipientCommand, ReducedRecipientPropertySet>(
							unresolvedNames, filterBuilder, commandExecutor);

					List<ReducedRecipientPropertySet> resultList = generalCommandExecutor.Execute();
					o365Guid2RecipientMap = new Dictionary<Guid, ReducedRecipientPropertySet>(resultList.Count);
					foreach (ReducedRecipientPropertySet recipient in resultList)
					{
						// Keyed by the Exchange GUID. A recipient returned twice, for example once
						// by name and once by GUID, collapses to one entry, and the later copy
						// wins.
						o365Guid2RecipientMap[recipient.Guid] = recipient;
					}
				}

				// Returning here leaves every input entry unresolved, and the caller's legacy-DN
				// pass may still pick them up.
				if (o365Guid2RecipientMap.Count == 0)
				{
					return;
				}

				// One ORed directory filter finds every extending object stamped with any of the
				// returned Exchange GUIDs.
				string extendingSearchFilter = FilterBuilder.CreateOrred(
					"adm-O365ExchangeObjectId", o365Guid2RecipientMap.Keys);

				string[] requestedAttributes = new string[] {
					"adm-O365ExchangeObjectId",
					"adm-ExtendingObjectGuid"
				};

				foreach (AdmSearchResult extendingSearchResult in 
					this.ExtendingObjectFetcher.FetchExtendingObjects(extendingSearchFilter, requestedAttributes))
				{
					if (extendingSearchResult.Properties.Contains("adm-ExtendingObjectGuid"))
					{
						// The attribute values arrive as byte arrays. A result lacking either
						// attribute is skipped, so its recipient stays in the map and is handled
						// as not replicated.
						Guid objectGuid = new Guid((byte[])extendingSearchResult.Properties["adm-ExtendingObjectGuid"].Value);
						if (extendingSearchResult.Properties.Contains("adm-O365ExchangeObjectId"))
						{
							Guid o365ExchangeGuid = new Guid((byte[])extendingSearchResult.Properties["adm-O365ExchangeObjectId"].Value);
							ReducedRecipientPropertySet recipient;
							if (o365Guid2RecipientMap.TryGetValue(o365ExchangeGuid, out recipient))
							{
								// The object is replicated, therefore a guid-based AdmObjectReference
								// can be generated.

								this.SetResolvedObjectReference(
									recipient, AdmObjectReference.CreateFromGuid(objectGuid));

								// Removing the match keeps it out of the not-replicated handling
								// that follows.
								o365Guid2RecipientMap.Remove(o365ExchangeGuid);
							}
						}
					}
				}

				if (o365Guid2RecipientMap.Count == 0)
				{
					return;
				}

				// This call resolves the user-type recipients and removes them from the map, so
				// the loop below only handles the remaining ones.
				this.CreateObjectReferencesForNotReplicatedUsers(o365Guid2RecipientMap);

				// These are recipients with no matching extending object, or users that Get-User
				// did not return. They get a custom-ID reference whose search result comes only
				// from the Get-Recipient data.
				foreach (KeyValuePair<Guid, ReducedRecipientPropertySet> entry in o365Guid2RecipientMap)
				{
					AdmSearchResult searchResult = CreateSearchResult(entry.Value);
					this.SetResolvedObjectReference(entry.Value, searchResult);
				}
			}

			/// <summary>
			/// Follows the same replicated and not-replicated split as the name pass, but starts
			/// from the recipients that the legacy-DN cmdlets returned.
			/// </summary>
			private void ConvertLegacyExchangeDNsToObjectReferences(HashSet<string> legacyExchangeDNs)
			{
				Dictionary<Guid, MailRecipientPropertySet> fetchedRecipients =
					this.FetchRecipientsByLegacyExchangeDN(legacyExchangeDNs);

				if (fetchedRecipients.Count == 0)
				{
					return;
				}

				string extendingSearchFilter = FilterBuilder.CreateOrred(
					"adm-O365ExchangeObjectId", fetchedRecipients.Keys);

				string[] requestedAttributes = new string[] {
					"adm-O365ExchangeObjectId",
					"adm-ExtendingObjectGuid"
				};

				foreach (AdmSearchResult extendingSearchResult in
					this.ExtendingObjectFetcher.FetchExtendingObjects(extendingSearchFilter, requestedAttributes))
				{
					if (extendingSearchResult.Properties.Contains("adm-ExtendingObjectGuid"))
					{
						Guid objectGuid = new Guid((byte[])extendingSearchResult.Properties["adm-ExtendingObjectGuid"].Value);
						if (extendingSearchResult.Properties.Contains("adm-O365ExchangeObjectId"))
						{
							Guid o365ExchangeGuid = new Guid((byte[])extendingSearchResult.Properties["adm-O365ExchangeObjectId"].Value);
							MailRecipientPropertySet recipient;
							if (fetchedRecipients.TryGetValue(o365ExchangeGuid, out recipient))
							{
								// The object is replicated, therefore a guid-based AdmObjectReference
								// can be generated.

								this.SetResolvedObjectReference(
									recipient, AdmObjectReference.CreateFromGuid(objectGuid));

								fetchedRecipients.Remove(o365ExchangeGuid);
							}
						}
					}
				}

				// The reference is built inline so that the MailRecipientPropertySet overload is
				// used. That overload also updates the legacy-DN key, which the search-result
				// overload, typed to ADObjectPropertySet, would not.
				foreach (KeyValuePair<Guid, MailRecipientPropertySet> entry in fetchedRecipients)
				{
					AdmSearchResult searchResult = CreateSearchResult(entry.Value);

					AdmObjectReference objectReference =
						AdmObjectReference.CreateFromCustomId(entry.Value.Name);

					objectReference.SearchResult = searchResult;
					this.SetResolvedObjectReference(entry.Value, objectReference);
				}
			}

			/// <summary>
			/// The passed set is changed in place: each cmdlet's matches are removed from it, so
			/// each later cmdlet is only asked about DNs that are still unmatched.
			/// </summary>
			private Dictionary<Guid, MailRecipientPropertySet> FetchRecipientsByLegacyExchangeDN(
				HashSet<string> legacyExchangeDNs)
			{
				Dictionary<Guid, MailRecipientPropertySet> o365Guid2RecipientMap =
					new Dictionary<Guid, MailRecipientPropertySet>(legacyExchangeDNs.Count);

				IPowerShellCommandExecutor commandExecutor = this.CommandExecutorFactory.CreateExecutor(this.Organization, this.Credential);
				LegacyExchangeDNFilterBuilder filterBuilder = new LegacyExchangeDNFilterBuilder();
				using (commandExecutor)
				{
					// ToArray takes a snapshot, because ProcessFetchedRecipients removes entries
					// from the live set while the results are processed.
					GetExchangeObjectCommandExecutor<GetMailboxParametersCommand, MailboxPropertySet>
						mailboxCommandExecutor = new GetExchangeObjectCommandExecutor
							<GetMailboxParametersCommand, MailboxPropertySet>(
							legacyExchangeDNs.ToArray(), filterBuilder, commandExecutor);
					ProcessFetchedRecipients(mailboxCommandExecutor.Execute(), o365Guid2RecipientMap, legacyExchangeDNs);

					// An empty set means every DN has been matched, so the remaining cmdlets are
					// skipped.
					if (legacyExchangeDNs.Count == 0)
					{
						return o365Guid2RecipientMap;
					}
					GetExchangeObjectCommandExecutor<GetMailUserCommand, MailEnabledUserPropertySet>
						mailUserCommandExecutor = new GetExchangeObjectCommandExecutor
							<GetMailUserCommand, MailEnabledUserPropertySet>(
							legacyExchangeDNs.ToArray(), filterBuilder, commandExecutor);
					ProcessFetchedRecipients(mailUserCommandExecutor.Execute(), o365Guid2RecipientMap, legacyExchangeDNs);

					if (legacyExchangeDNs.Count == 0)
					{
						return o365Guid2RecipientMap;
					}
					GetExchangeObjectCommandExecutor<GetMailContactCommand, MailEnabledPersonPropertySet>
						mailContactCommandExecutor = new GetExchangeObjectCommandExecutor
							<GetMailContactCommand, MailEnabledPersonPropertySet>(
							legacyExchangeDNs.ToArray(), filterBuilder, commandExecutor);
					ProcessFetchedRecipients(mailContactCommandExecutor.Execute(), o365Guid2RecipientMap, legacyExchangeDNs);

					if (legacyExchangeDNs.Count == 0)
					{
						return o365Guid2RecipientMap;
					}
					GetExchangeObjectCommandExecutor<GetDistributionGroupCommand, MailEnabledGroupPropertySet>
						mailGroupCommandExecutor = new GetExchangeObjectCommandExecutor
							<GetDistributionGroupCommand, MailEnabledGroupPropertySet>(
							legacyExchangeDNs.ToArray(), filterBuilder, commandExecutor);
					ProcessFetchedRecipients(mailGroupCommandExecutor.Execute(), o365Guid2RecipientMap, legacyExchangeDNs);
				}

				return o365Guid2RecipientMap;
			}

			/// <summary>
			/// Each item is cast to MailRecipientPropertySet in the foreach. Matched legacy DNs are
			/// removed from the pending set, and the first recipient seen for a GUID is kept.
			/// </summary>
			private static void ProcessFetchedRecipients(
				IEnumerable recipients,
				Dictionary<Guid, MailRecipientPropertySet> o365Guid2RecipientMap,
				HashSet<string> legacyExchangeDNs)
			{
				foreach (MailRecipientPropertySet recipient in recipients)
				{
					if (!string.IsNullOrEmpty(recipient.LegacyExchangeDN))
					{
						legacyExchangeDNs.Remove(recipient.LegacyExchangeDN);
					}

					if (!o365Guid2RecipientMap.ContainsKey(recipient.Guid))
					{
						o365Guid2RecipientMap.Add(recipient.Guid, recipient);
					}
				}
			}

			/// <summary>
			/// Only MailUser, UserMailbox and User entries are queried again, using their GUIDs in
			/// "D" form as identities for GuidFilterBuilder.
			/// </summary>
			private void CreateObjectReferencesForNotReplicatedUsers(
				Dictionary<Guid, ReducedRecipientPropertySet> o365Guid2RecipientMap)
			{
				// Get-Recipient as well as Get-User return access-token-style user names instead
				// of userPrincipalNames in the response, therefore a repeated query is required
				// to get userPrincipalName.

				List<string> identities = new List<string>();
				foreach (KeyValuePair<Guid, ReducedRecipientPropertySet> entry in o365Guid2RecipientMap)
				{
					if (entry.Value.RecipientType == RecipientType.MailUser
						|| entry.Value.RecipientType == RecipientType.UserMailbox
						|| entry.Value.RecipientType == RecipientType.User)
					{
						identities.Add(entry.Key.ToString("D", CultureInfo.InvariantCulture));
					}
				}

				if (identities.Count > 0)
				{
					IPowerShellCommandExecutor commandExecutor = CommandExecutorFactory.CreateExecutor(this.Organization, this.Credential);
					using (commandExecutor)
					{
						GuidFilterBuilder filterBuilder = new GuidFilterBuilder();
						GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet>
							generalCommandExecutor = new GetExchangeObjectCommandExecutor
								<GetUserCommand, UserPropertySet>(identities, filterBuilder, commandExecutor);

						// Each user returned with a GUID that is still in the map gets a search
						// result that combines the recipient data with the user principal name and
						// email. The entry is then removed.
						List<UserPropertySet> userList = generalCommandExecutor.Execute();

						foreach (UserPropertySet user in userList)
						{
							ReducedRecipientPropertySet recipient;
							if (o365Guid2RecipientMap.TryGetValue(user.Guid, out recipient))
							{
								AdmSearchResult searchResult = CreateSearchResult(recipient);
								PopulateUserSpecificProperties(searchResult, user);
								this.SetResolvedObjectReference(recipient, searchResult);

								o365Guid2RecipientMap.Remove(user.Guid);
							}
						}
					}
				}
			}

			/// <summary>
			/// Sets the path from the distinguished name with no server, and sets cn from the name.
			/// The typed overloads start from this shared base.
			/// </summary>
			private static AdmSearchResult CreateSearchResult(ADObjectPropertySet propertySet)
			{
				AdmSearchResult searchResult = new AdmSearchResult(
					new AdsPath(null, propertySet.DistinguishedName));

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"cn",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, propertySet.Name));

				return searchResult;
			}

			private static AdmSearchResult CreateSearchResult(ReducedRecipientPropertySet recipient)
			{
				AdmSearchResult searchResult = CreateSearchResult((ADObjectPropertySet)recipient);

				string objectClassValue;
				// Maps each recipient type to an objectClass value. Types not listed, Unknown
				// included, become "top". For example, a MailUniversalSecurityGroup becomes
				// "group".
				switch (recipient.RecipientType)
				{
					case RecipientType.User:
					case RecipientType.UserMailbox:
					case RecipientType.MailUser:
						objectClassValue = "user";
						break;

					case RecipientType.SystemAttendantMailbox:
					case RecipientType.SystemMailbox:
						objectClassValue = "adm-SystemMailbox";
						break;

					case RecipientType.Contact:
					case RecipientType.MailContact:
						objectClassValue = "contact";
						break;

					case RecipientType.Group:
					case RecipientType.MailUniversalDistributionGroup:
					case RecipientType.MailUniversalSecurityGroup:
					case RecipientType.MailNonUniversalGroup:
						objectClassValue = "group";
						break;

					case RecipientType.Computer:
						objectClassValue = "computer";
						break;

					default:
						objectClassValue = "top";
						break;
				}

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, objectClassValue));

				// This overload also records recipient-type details, and the
				// MailRecipientPropertySet overload does not.
				AddRecipientTypeDetailsAttribute(searchResult, recipient.RecipientType);

				if (!string.IsNullOrEmpty(recipient.DisplayName))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"displayName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.DisplayName));
				}

				if (!string.IsNullOrEmpty(recipient.PrimarySmtpAddress))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"mail",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.PrimarySmtpAddress));
				}

				return searchResult;
			}

			/// <summary>
			/// Sets objectClass from the runtime type of the property set. The first matching type
			/// in the order mailbox, mail user, contact, group decides. If none matches, no
			/// objectClass is added.
			/// </summary>
			private static AdmSearchResult CreateSearchResult(MailRecipientPropertySet recipient)
			{
				AdmSearchResult searchResult = CreateSearchResult((ADObjectPropertySet)recipient);

				if (!string.IsNullOrEmpty(recipient.DisplayName))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"displayName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.DisplayName));
				}

				if (!string.IsNullOrEmpty(recipient.PrimarySmtpAddress))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"mail",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.PrimarySmtpAddress));
				}

				MailboxPropertySet mailbox = recipient as MailboxPropertySet;
				MailEnabledUserPropertySet mailEnabledUser = recipient as MailEnabledUserPropertySet;
				MailEnabledPersonPropertySet mailEnabledPerson = recipient as MailEnabledPersonPropertySet;
				MailEnabledGroupPropertySet mailEnabledGroup = recipient as MailEnabledGroupPropertySet;

				// Only mailboxes and mail users carry a user principal name. Contacts and groups
				// only get their objectClass.
				if (mailbox != null)
				{
					searchResult.Properties.Add(new AdmSearchResultProperty(
						"objectClass",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "user"));

					if (!string.IsNullOrEmpty(mailbox.UserPrincipalName))
					{
						searchResult.Properties.Add(new AdmSearchResultProperty(
							"userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, mailbox.UserPrincipalName));
					}
				}
				else if (mailEnabledUser != null)
				{
					searchResult.Properties.Add(new AdmSearchResultProperty(
						"objectClass",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "user"));

					if (!string.IsNullOrEmpty(mailEnabledUser.UserPrincipalName))
					{
						searchResult.Properties.Add(new AdmSearchResultProperty(
							"userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, mailEnabledUser.UserPrincipalName));
					}
				}
				else if (mailEnabledPerson != null)
				{
						searchResult.Properties.Add(new AdmSearchResultProperty(
							"objectClass",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "contact"));
				}
				else if (mailEnabledGroup != null)
				{
						searchResult.Properties.Add(new AdmSearchResultProperty(
							"objectClass",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "group"));
				}

				return searchResult;
			}

			/// <summary>
			/// Wraps the search result in a custom-ID reference keyed by the recipient name, then
			/// applies it under every matching key.
			/// </summary>
			private void SetResolvedObjectReference(
				ADObjectPropertySet recipient, AdmSearchResult searchResult)
			{
				AdmObjectReference result = AdmObjectReference.CreateFromCustomId(recipient.Name);
				result.SearchResult = searchResult;

				this.SetResolvedObjectReference(recipient, result);
			}

			private void SetResolvedObjectReference(
				ADObjectPropertySet recipient, AdmObjectReference objectReference)
			{
				// Existing keys are overwritten and none are added. An input given as a name, a
				// plain GUID or a braced GUID each gets the same reference object.
				if (this.ResolvingMap.ContainsKey(recipient.Name))
				{
					this.ResolvingMap[recipient.Name] = objectReference;
				}

				string guidKey = recipient.Guid.ToString("D", CultureInfo.InvariantCulture);
				if (this.ResolvingMap.ContainsKey(guidKey))
				{
					this.ResolvingMap[guidKey] = objectReference;
				}

				// The "B" form wraps the GUID in braces, so an input written as {guid} also
				// resolves.
				guidKey = recipient.Guid.ToString("B", CultureInfo.InvariantCulture);
				if (this.ResolvingMap.ContainsKey(guidKey))
				{
					this.ResolvingMap[guidKey] = objectReference;
				}
			}

			private void SetResolvedObjectReference(
				MailRecipientPropertySet recipient, AdmObjectReference objectReference)
			{
				this.SetResolvedObjectReference((ADObjectPropertySet)recipient, objectReference);

				// Also updates the entry keyed by the legacy Exchange DN, which is how inputs from
				// the legacy-DN pass receive their results.
				if (!string.IsNullOrEmpty(recipient.LegacyExchangeDN) &&
					this.ResolvingMap.ContainsKey(recipient.LegacyExchangeDN))
				{
					this.ResolvingMap[recipient.LegacyExchangeDN] = objectReference;
				}
			}
		}

		/// <summary>
		/// Resolves access principals in three stages: well-known accounts, then users, then
		/// groups. Each stage only receives the names that earlier stages left unresolved.
		/// </summary>
		private class O365PrincipalIdNameConverter : O365AdmObjectReferenceConverterBase
		{
			public O365PrincipalIdNameConverter(
				IPowerShellCommandExecutorFactory commandExecutorFactory, IExtendingObjectFetcher extendingObjectFetcher,
				IO365ExchangePropertiesStamper propertiesStamper, IO365TenantManager tenantManager,
				ExchangeOperation operation, NetworkCredential credential)
				: base(
					commandExecutorFactory, extendingObjectFetcher, propertiesStamper, tenantManager,
					operation, credential)
			{
			}

			/// <summary>
			/// Asking for the unresolved names again after each stage narrows the next remote
			/// query, and the method returns early once nothing remains.
			/// </summary>
			public override void ConvertAllToObjectReferences()
			{
				List<string> unresolvedNames = this.GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
				{
					return;
				}

				this.ResolveAsWellKnownSids(unresolvedNames);

				unresolvedNames = this.GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
				{
					return;
				}
			
				this.ResolveAsUsers(unresolvedNames);

				unresolvedNames = this.GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
				{
					return;
				}

				this.ResolveAsGroups(unresolvedNames);
			}

			private void ResolveAsWellKnownSids(List<string> unresolvedNames)
			{
				for (int i = unresolvedNames.Count - 1; i >= 0; i--)
				{
					string name = unresolvedNames[i];

					Sid sid;
					// Matching names get a SID-based reference locally, with no remote call.
					if (AccountNameResolver.IsWellKnownOrBuiltinAccount(name, out sid))
					{
						this.ResolvingMap[name] = AdmObjectReference.CreateFromSid(sid);
					}
				}
			}

			/// <summary>
			/// Users are matched by SID, by user principal name or by name. Replicated users get a
			/// SID reference, or a GUID reference if no SID is found, and the rest get a custom ID
			/// built from their principal name.
			/// </summary>
			private void ResolveAsUsers(List<string> unresolvedNames)
			{
				IPowerShellCommandExecutor commandExecutor = this.CommandExecutorFactory.CreateExecutor(this.Organization, this.Credential);
				Dictionary<Guid, UserPropertySet> o365Guid2UserMap;
				using (commandExecutor)
				{
					// Passing true lets principal-name-style inputs produce a UserPrincipalName
					// filter. The group stage passes false.
					PrincipalNameFilterBuilder filterBuilder = new PrincipalNameFilterBuilder(true);
					GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet>
						generalCommandExecutor = new GetExchangeObjectCommandExecutor
							<GetUserCommand, UserPropertySet>(unresolvedNames, filterBuilder, commandExecutor);

					List<UserPropertySet> resultList = generalCommandExecutor.Execute();
					o365Guid2UserMap = new Dictionary<Guid, UserPropertySet>(resultList.Count);
					foreach (UserPropertySet user in resultList)
					{
						// Results with an empty GUID are dropped, because they could not be
						// matched to extending objects.
						if (user.Guid != Guid.Empty)
						{
							o365Guid2UserMap[user.Guid] = user;
						}
					}
				}

				if (o365Guid2UserMap.Count == 0)
				{
					return;
				}

				// ResolvePrincipals returns at most one entry per directory object, and each one
				// carries the Exchange GUID it was stamped with.
				foreach (ResolvedPrincipal resolvedPrincipal in this.ResolvePrincipals(o365Guid2UserMap.Keys))
				{
					UserPropertySet user;
					if (o365Guid2UserMap.TryGetValue(resolvedPrincipal.O365ExchangeObjectGuid, out user))
					{
						// The object is replicated, therefore a guid-based AdmObjectReference
						// can be generated.

						AdmObjectReference objectReference = resolvedPrincipal.ToObjectReference();
						this.SetObjectReferenceForUser(user, objectReference);
						o365Guid2UserMap.Remove(resolvedPrincipal.O365ExchangeObjectGuid);
					}
				}

				if (o365Guid2UserMap.Count == 0)
				{
					return;
				}

				// Users with no extending object get a custom ID from their user principal name,
				// not their name, together with a synthetic search result.
				foreach (KeyValuePair<Guid, UserPropertySet> entry in o365Guid2UserMap)
				{
					AdmObjectReference objectReference =
						AdmObjectReference.CreateFromCustomId(entry.Value.UserPrincipalName);

					objectReference.SearchResult = CreateSearchResultForUser(entry.Value);
					this.SetObjectReferenceForUser(entry.Value, objectReference);
				}
			}

			/// <summary>
			/// Updates whichever of the user principal name, SID or name keys the caller supplied.
			/// Keys not already in the map are left out.
			/// </summary>
			private void SetObjectReferenceForUser(UserPropertySet user, AdmObjectReference objectReference)
			{
				if (this.ResolvingMap.ContainsKey(user.UserPrincipalName))
				{
					this.ResolvingMap[user.UserPrincipalName] = objectReference;
				}

				if (this.ResolvingMap.ContainsKey(user.Sid))
				{
					this.ResolvingMap[user.Sid] = objectReference;
				}

				if (this.ResolvingMap.ContainsKey(user.Name))
				{
					this.ResolvingMap[user.Name] = objectReference;
				}
			}

			/// <summary>
			/// Always sets objectClass to "user". The user principal name and mail checks cannot
			/// find existing values here, because this method adds neither earlier.
			/// </summary>
			private static AdmSearchResult CreateSearchResultForUser(UserPropertySet user)
			{
				AdmSearchResult searchResult =
					new AdmSearchResult(new AdsPath(null, user.DistinguishedName));

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "user"));

				// Only mail-enabled user types add recipient-type details. A plain User adds none.
				AddRecipientTypeDetailsAttribute(searchResult, user.RecipientType);

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"cn",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.Name));

				if (!string.IsNullOrEmpty(user.DisplayName))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"displayName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.DisplayName));
				}

				if (!String.IsNullOrEmpty(user.UserPrincipalName) &&
					!searchResult.Properties.Contains("userPrincipalName"))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.UserPrincipalName));
				}

				if (!String.IsNullOrEmpty(user.WindowsEmailAddress) &&
					!searchResult.Properties.Contains("mail"))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"mail",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.WindowsEmailAddress));
				}

				return searchResult;
			}

			/// <summary>
			/// Mirrors the user stage with Get-Group. The filter builder treats every input as a
			/// SID or a name, and never as a user principal name.
			/// </summary>
			private void ResolveAsGroups(List<string> unresolvedNames)
			{
				IPowerShellCommandExecutor commandExecutor = this.CommandExecutorFactory.CreateExecutor(this.Organization, this.Credential);
				Dictionary<Guid, WindowsGroupPropertySet> o365Guid2GroupMap;
				using (commandExecutor)
				{
					PrincipalNameFilterBuilder filterBuilder = new PrincipalNameFilterBuilder(false);
					GetExchangeObjectCommandExecutor<GetGroupCommand, WindowsGroupPropertySet>
						generalCommandExecutor = new GetExchangeObjectCommandExecutor
							<GetGroupCommand, WindowsGroupPropertySet>(unresolvedNames, filterBuilder, commandExecutor);

					List<WindowsGroupPropertySet> resultList = generalCommandExecutor.Execute();
					o365Guid2GroupMap = new Dictionary<Guid, WindowsGroupPropertySet>(resultList.Count);
					foreach (WindowsGroupPropertySet user in resultList)
					{
						if (user.Guid != Guid.Empty)
						{
							o365Guid2GroupMap[user.Guid] = user;
						}
					}
				}

				if (o365Guid2GroupMap.Count == 0)
				{
					return;
				}

				// Replicated groups get a SID reference when the directory returns one, and a GUID
				// reference otherwise.
				foreach (ResolvedPrincipal resolvedPrincipal in this.ResolvePrincipals(o365Guid2GroupMap.Keys))
				{
					WindowsGroupPropertySet group;
					if (o365Guid2GroupMap.TryGetValue(resolvedPrincipal.O365ExchangeObjectGuid, out group))
					{
						// The object is replicated, therefore a guid-based AdmObjectReference
						// can be generated.

						AdmObjectReference objectReference = resolvedPrincipal.ToObjectReference();
						this.SetObjectReferenceForGroup(group, objectReference);
						o365Guid2GroupMap.Remove(resolvedPrincipal.O365ExchangeObjectGuid);
					}
				}

				if (o365Guid2GroupMap.Count == 0)
				{
					return;
				}

				// Groups with no extending object get a custom ID from the group name and a search
				// result with objectClass "group".
				foreach (KeyValuePair<Guid, WindowsGroupPropertySet> entry in o365Guid2GroupMap)
				{
					AdmObjectReference objectReference =
						AdmObjectReference.CreateFromCustomId(entry.Value.Name);

					objectReference.SearchResult = CreateSearchResult(entry.Value);
					this.SetObjectReferenceForGroup(entry.Value, objectReference);
				}
			}

			private static AdmSearchResult CreateSearchResult(WindowsGroupPropertySet group)
			{
				AdmSearchResult searchResult =
					new AdmSearchResult(new AdsPath(null, group.DistinguishedName));

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "group"));

				AddRecipientTypeDetailsAttribute(searchResult, group.RecipientType);

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"cn",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, group.Name));

				if (!string.IsNullOrEmpty(group.DisplayName))
				{
					searchResult.Properties.Add(
						new AdmSearchResultProperty(
							"displayName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, group.DisplayName));
				}

				return searchResult;
			}

			/// <summary>
			/// Groups can only be matched by SID or name, because no user principal name is
			/// recorded for them.
			/// </summary>
			private void SetObjectReferenceForGroup(WindowsGroupPropertySet group, AdmObjectReference objectReference)
			{
				if (this.ResolvingMap.ContainsKey(group.Sid))
				{
					this.ResolvingMap[group.Sid] = objectReference;
				}

				if (this.ResolvingMap.ContainsKey(group.Name))
				{
					this.ResolvingMap[group.Name] = objectReference;
				}
			}

			/// <summary>
			/// Pairs each Exchange GUID with the directory object that extends it, then runs one
			/// directory search to attach SIDs. Objects without a SID keep a GUID-only principal.
			/// </summary>
			private ResolvedPrincipal[] ResolvePrincipals(ICollection<Guid> o365ExchangeGuids)
			{
				string extendingSearchFilter = FilterBuilder.CreateOrred(
					"adm-O365ExchangeObjectId", o365ExchangeGuids);

				string[] requestedAttributes = new string[] {
					"adm-O365ExchangeObjectId",
					"adm-ExtendingObjectGuid"
				};

				IEnumerable<AdmSearchResult> extendingSearchResults =
					this.ExtendingObjectFetcher.FetchExtendingObjects(extendingSearchFilter, requestedAttributes);

				Dictionary<Guid, ResolvedPrincipal> objectGuid2ResolvedPrincipalMap =
					new Dictionary<Guid, ResolvedPrincipal>(o365ExchangeGuids.Count);

				foreach (AdmSearchResult extendingSearchResult in extendingSearchResults)
				{
					if (extendingSearchResult.Properties.Contains("adm-ExtendingObjectGuid"))
					{
						Guid objectGuid = new Guid((byte[])extendingSearchResult.Properties["adm-ExtendingObjectGuid"].Value);

						// The first extending object seen for each directory GUID wins, and
						// results without a stamped Exchange GUID are skipped.
						if (!objectGuid2ResolvedPrincipalMap.ContainsKey(objectGuid) &&
							extendingSearchResult.Properties.Contains("adm-O365ExchangeObjectId"))
						{
							Guid o365ExchangeGuid = new Guid((byte[])extendingSearchResult.Properties["adm-O365ExchangeObjectId"].Value);

							ResolvedPrincipal principal =
								new ResolvedPrincipal(objectGuid, o365ExchangeGuid);
							objectGuid2ResolvedPrincipalMap.Add(objectGuid, principal);
						}
					}
				}

				// The filter becomes "(|" followed by one clause per directory GUID and a closing
				// ")". No search is run when nothing matched.
				if (objectGuid2ResolvedPrincipalMap.Count != 0)
				{
					StringBuilder filterBuilder = new StringBuilder();
					filterBuilder.Append("(|");
					foreach (KeyValuePair<Guid, ResolvedPrincipal> entry in objectGuid2ResolvedPrincipalMap)
					{
						filterBuilder.Append(FilterBuilder.Create(entry.Value.ObjectGuid));					
					}
					filterBuilder.Append(")");

					// The search starts at the virtual root under RootDSE on the current backend
					// server and covers the whole subtree without chasing referrals. It loads only
					// objectGuid and objectSid.
					DirectorySearcher directorySearcher = new DirectorySearcher((ClientContext)null, false);
					directorySearcher.SearchParameters.BaseObjectPath = new AdsPath(BackendInfo.Current.Server, "RootDSE");
					directorySearcher.SearchParameters.Filter = filterBuilder.ToString();
					directorySearcher.SearchParameters.PropertiesToLoad.Add("objectGuid");
					directorySearcher.SearchParameters.PropertiesToLoad.Add("objectSid");
					directorySearcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
					directorySearcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
					directorySearcher.SearchParameters.VirtualRoot = true;

					foreach (AdmSearchResult searchResult in directorySearcher)
					{
						if (searchResult.Properties.Contains("objectGuid"))
						{
							Guid currentGuid = new Guid((byte[])searchResult.Properties["objectGuid"].Value);

							if (searchResult.Properties.Contains("objectSid"))
							{
								// A SID is attached only to principals already in the map. Results
								// that lack either attribute leave the principal with its GUID
								// reference.
								Sid currentSid = new Sid((byte[])searchResult.Properties["objectSid"].Value, 0);
								ResolvedPrincipal principal;
								if (objectGuid2ResolvedPrincipalMap.TryGetValue(currentGuid, out principal))
								{
									principal.SetSid(currentSid);
								}
							}
						}
					}
				}

				// The order of the returned array follows the dictionary. Callers match entries by
				// Exchange GUID, so they do not depend on that order.
				return objectGuid2ResolvedPrincipalMap.Values.ToArray();
			}

			/// <summary>
			/// Pairs a directory GUID with the Exchange GUID stamped on it. A SID can be attached
			/// later, once the directory search finds one.
			/// </summary>
			private class ResolvedPrincipal
			{
				private Guid objectGuid;
				private Guid o365ExchangeObjectGuid;

				private Sid objectSid;

				public ResolvedPrincipal(Guid objectGuid, Guid o365ExchangeObjectGuid)
				{
					this.objectGuid = objectGuid;
					this.o365ExchangeObjectGuid = o365ExchangeObjectGuid;
				}

				public Guid ObjectGuid
				{
					get { return this.objectGuid; }
				}

				public Guid O365ExchangeObjectGuid
				{
					get { return this.o365ExchangeObjectGuid; }
				}

				public void SetSid(Sid value)
				{
					this.objectSid = value;
				}

				/// <summary>
				/// The SID is preferred, because principal references built this way identify
				/// security principals. The GUID is only used when no SID was found.
				/// </summary>
				public AdmObjectReference ToObjectReference()
				{
					if (this.objectSid == null)
					{
						return AdmObjectReference.CreateFromGuid(this.objectGuid);
					}

					return AdmObjectReference.CreateFromSid(this.objectSid);
				}
			}
		}

		/// <summary>
		/// Runs a Get-* cmdlet with an ORed filter over all names and shrinks the page when the
		/// server rejects the filter. Results from every page build up in one list, and each use in
		/// this file creates a new instance and calls Execute once.
		/// </summary>
		private class GetExchangeObjectCommandExecutor<TCmd, TObj>
			where TCmd : GetExchangeObjectCommand<TObj>, new()
			where TObj : PSPropertySet, new()
		{
			private const string ADFilterExceptionName = "Microsoft.Exchange.Data.Directory.ADFilterException";

			private IList<string> names;
			private GetExchangeObjectFilterBuilder filterBuilder;
			private IPowerShellCommandExecutor commandExecutor;
			private List<TObj> result;

			public GetExchangeObjectCommandExecutor(
				IList<string> names, GetExchangeObjectFilterBuilder filterBuilder, IPowerShellCommandExecutor commandExecutor)
			{
				this.names = names;
				this.filterBuilder = filterBuilder;
				// The result list starts with capacity for one object per name, but a cmdlet may
				// return more or fewer objects.
				this.result = new List<TObj>(names.Count);
				this.commandExecutor = commandExecutor;
			}

			public List<TObj> Execute()
			{
				// Only page 0 is retried at smaller sizes. For example, with 20 names a filter
				// error gives page sizes 11, then 6. If 6 succeeds, pages 1 to 3 cover names 6 to
				// 11, 12 to 17 and 18 to 19. An empty name list runs no command and returns an
				// empty list.
				int pageSize = this.names.Count;
				bool done = false;
				while (!done)
				{
					try
					{
						this.Execute(0, pageSize);
						done = true;
					}
					catch (RemoteException ex)
					{
						// Only the remote ADFilterException triggers a retry. Any other error, or
						// a filter error when the page already holds fewer than 5 names, is
						// rethrown. For example, 3 names that fail together cannot be split.
						if (!PowerShellHelper.IsOfType(ex.SerializedRemoteException, ADFilterExceptionName) || pageSize < 5)
						{
							throw;
						}
						else
						{
							// Halving and adding one keeps the page at 2 or more names. A failed
							// attempt adds no results, because AddRange only runs after the
							// command succeeds.
							pageSize = pageSize / 2 + 1;
						}
					}
				}

				if (pageSize < this.names.Count)
				{
					// The loop continues while the page's first index is still inside the list. A
					// failure on any later page propagates without a retry.
					for (int i = 1; i * pageSize < this.names.Count; i++)
					{
						this.Execute(i, pageSize);
					}
				}

				return this.result;
			}

			private void Execute(int pageNumber, int pageSize)
			{
				// A page that starts at or past the end of the list runs no command.
				int nameOffset = pageNumber * pageSize;
				if (nameOffset >= this.names.Count)
				{
					return;
				}

				TCmd command = new TCmd();
				StringBuilder filterClauseBuilder = new StringBuilder();
				for (int i = 0; i < pageSize; i++)
				{
					int nameIndex = nameOffset + i;
					// This break ends the last page early when it holds fewer names than pageSize.
					if (nameIndex == this.names.Count)
					{
						break;
					}

					if (i != 0)
					{
						filterClauseBuilder.Append(" -or ");
					}

					this.filterBuilder.AppendFilter(filterClauseBuilder, this.names[nameIndex]);
				}

				// Each builder appends one clause per name, and the clauses are joined with -or. A
				// builder that emits its own -or therefore still gives a flat disjunction.
				command.Filter = filterClauseBuilder.ToString();

				this.commandExecutor.Execute(command);
				// GetResultObjects is read after execution and appended to the shared result list.
				this.result.AddRange(command.GetResultObjects());
			}
		}

		/// <summary>
		/// Turns one input string into a filter clause for a Get-* cmdlet. Each subclass decides
		/// which property the string is matched against.
		/// </summary>
		private abstract class GetExchangeObjectFilterBuilder
		{
			public abstract void AppendFilter(StringBuilder resultBuilder, string name);
		}

		private class NameOrGuidFilterBuilder : GetExchangeObjectFilterBuilder
		{
			/// <summary>
			/// Always matches by name. If the string also parses as a GUID, it adds a Guid clause,
			/// giving for example "Name -eq 'x' -or Guid -eq '&lt;guid&gt;'".
			/// </summary>
			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				resultBuilder.AppendFormat(
					CultureInfo.InvariantCulture,
					"Name -eq '{0}'", PowerShellHelper.EncodeString(name));

				// Any parse failure is swallowed, so a string that is not a GUID only gets the
				// name clause.
				try
				{
					Guid guid = new Guid(name);
					resultBuilder.Append(" -or ");
					resultBuilder.AppendFormat(
						CultureInfo.InvariantCulture,
						"Guid -eq '{0}'", guid.ToString("D", CultureInfo.InvariantCulture));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The value is inserted without encoding. Its only caller passes GUIDs formatted with "D".
		/// </summary>
		private class GuidFilterBuilder : GetExchangeObjectFilterBuilder
		{
			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				resultBuilder.AppendFormat(
					CultureInfo.InvariantCulture,
					"Guid -eq '{0}'", name);
			}
		}

		/// <summary>
		/// Picks a SID, user principal name or name clause for each input. The user principal name
		/// form is used only when the constructor flag allows it.
		/// </summary>
		private class PrincipalNameFilterBuilder : GetExchangeObjectFilterBuilder
		{
			private bool canHaveKerberosStyle;

			public PrincipalNameFilterBuilder(bool canHaveKerberosStyle)
			{
				this.canHaveKerberosStyle = canHaveKerberosStyle;
			}

			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				Sid sid;
				// Text that parses as a SID is inserted without encoding and ends the clause.
				if (Sid.TryParse(name, out sid))
				{
					resultBuilder.AppendFormat(
						CultureInfo.InvariantCulture,
						"Sid -eq '{0}'", name);

					return;
				}

				PrincipalCracker cracker;
				// The name must parse as a principal in the Upn style, and the builder must allow
				// it. Otherwise the name falls through to the name clause.
				if (this.canHaveKerberosStyle
					&& PrincipalCracker.TryParse(name, out cracker)
					&& cracker.Style == PrincipalStyle.Upn)
				{
					resultBuilder.AppendFormat(
						CultureInfo.InvariantCulture,
						"UserPrincipalName -eq '{0}'", PowerShellHelper.EncodeString(name));

					return;
				}

				// The fallback name clause encodes the value through
				// PowerShellHelper.EncodeString, like the user principal name clause.
				resultBuilder.AppendFormat(
					CultureInfo.InvariantCulture,
					"Name -eq '{0}'", PowerShellHelper.EncodeString(name));
			}
		}

		/// <summary>
		/// Used for each of the four legacy-DN cmdlets. The value is encoded before it is placed
		/// inside the quoted filter.
		/// </summary>
		private class LegacyExchangeDNFilterBuilder : GetExchangeObjectFilterBuilder
		{
			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				resultBuilder.AppendFormat(
					CultureInfo.InvariantCulture,
					"LegacyExchangeDN -eq '{0}'", PowerShellHelper.EncodeString(name));
			}
		}
	}
}
