using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Serves as a base class for all Exchange versions prior to 2007.
	/// </summary>
	internal abstract class LegacyExchangeApi : ExchangeApi
	{
		#region Structures

		/// <summary>
		/// Base class for the security descriptor providers of legacy Exchange versions.
		/// </summary>
		protected abstract class SecurityDescriptorLegacyProviderBase : SecurityDescriptorProvider, ILegacySecurityDescriptorProvider
		{
			#region SecurityDescriptorProvider Overrides

			protected SecurityDescriptorLegacyProviderBase(IAdmObjectReferenceConverter principalNameProvider)
				: base(principalNameProvider)
			{ }

			/// <summary>
			/// Modifies the AD security descriptor ('ntSecurityDescriptor') of an object.
			/// </summary>
			public void ModifyADObjectSecurityDescriptor(
				IAdmObject recipient, IList<AceModification> aceModifications)
			{
				RawSecurityDescriptor rsd = GetRawSecurityDescriptor(recipient);
				foreach (var aceModification in aceModifications)
				{
					QualifiedAce rawAce = ConvertToQualifiedAce(aceModification.Ace);

					if (aceModification.ModificationType == AceModificationType.Add)
					{
						// Inserting at index 0 puts the new ACE ahead of every existing entry,
						// inherited ones included, so the DACL is not kept in canonical order.
						// Each added ACE ends up before the ones added earlier in the same list.
						rsd.DiscretionaryAcl.InsertAce(0, rawAce);
					}
					else if (aceModification.ModificationType == AceModificationType.Remove)
					{
						// Needed because the "Remove" methods wouldn't remove ACE entries.
						// Possibly, it's because the external (non-AD) permissions require additional calls to ADSI.
						RemoveAce(rsd, rawAce);
					}
				}

				// The descriptor is written back only after every modification has been applied,
				// so the whole list goes out in one write of 'ntSecurityDescriptor'.
				var binaryFormRsd = new byte[rsd.BinaryLength];
				rsd.GetBinaryForm(binaryFormRsd, 0);

				recipient.Put("ntSecurityDescriptor", binaryFormRsd);
				// SetInfoEx commits just this attribute, which leaves any other pending changes on
				// the recipient uncommitted.
				recipient.SetInfoEx(new[] { "ntSecurityDescriptor" });
			}

			/// <summary>
			/// Reloads and returns the AD security descriptor for a specific object.
			/// </summary>
			public override ADObjectSecurityDescriptor GetADObjectSecurityDescriptor(IAdmObject admObject)
			{
				ADObjectSecurityDescriptor adObjectSecurityDescriptor = new ADObjectSecurityDescriptor();

				RawSecurityDescriptor rawDescriptor;
				try
				{
					rawDescriptor = GetRawSecurityDescriptor(admObject);
				}
				catch (COMException e)
				{
					// An object without a readable 'ntSecurityDescriptor' yields an empty DACL
					// instead of an error. Any other COM failure is rethrown.
					if ((uint)e.ErrorCode == ADsErr.E_ADS_PROPERTY_NOT_FOUND)
						return adObjectSecurityDescriptor;
					throw;
				}

				for (int i = 0; i < rawDescriptor.DiscretionaryAcl.Count; i++)
				{
					QualifiedAce qualifiedAce = rawDescriptor.DiscretionaryAcl[i] as QualifiedAce;
					if (qualifiedAce == null)
						continue; // Ignore aces other than ACCESS_ALLOWED_ACE_TYPE and ACCESS_AUDIT_ACE_TYPE

					ADAce adAce = ConvertToADAce(qualifiedAce);

					adObjectSecurityDescriptor.Dacl.Add(adAce);
				}

				return adObjectSecurityDescriptor;
			}

			#endregion

			#region ILegacySecurityDescriptorProvider interface

			/// <summary>
			/// Modifies the security descriptor on an Exchange mailbox object by adding or removing a list of 
			/// ACE modification operations.
			/// <para />
			/// To change the security descriptor on the underlying Exchange mailbox, different mechanisms are used
			/// for different Exchange versions. Each <see cref="ExchangeApi"/> implementation must use
			/// a corresponding <see cref="ILegacySecurityDescriptorProvider"/> to call this method.
			/// </summary>
			/// <param name="recipient">Mailbox object.</param>
			/// <param name="aceModifications">List of ACE modification operations.</param>
			public abstract void ModifyMailboxSecurityDescriptor(IAdmObject recipient,
				string newOwner, IList<AceModification> aceModifications);

			#endregion

			#region Ace handling

			/// <summary>
			/// Reloads the 'ntSecurityDescriptor' property of an object and returns it as a <see cref="RawSecurityDescriptor"/>.
			/// </summary>
			private static RawSecurityDescriptor GetRawSecurityDescriptor(IAdmObject admObject)
			{
				// GetInfoEx re-reads the attribute from the directory, so modifications are
				// applied to the current server copy and not to a stale cached value.
				admObject.GetInfoEx(new object[] { "ntSecurityDescriptor" }, 0);

				IADsPropertyEntry propertyEntry = (IADsPropertyEntry)((IADsPropertyList)admObject).GetPropertyItem(
					"ntSecurityDescriptor", ADSTYPEENUM.ADSTYPE_OCTET_STRING);
				// Only the first value of the octet-string property is used;
				// 'ntSecurityDescriptor' is single-valued.
				byte[] binaryForm = AdsPropertyEntry.ExtractRawValues<byte[]>(propertyEntry, false)[0];

				return new RawSecurityDescriptor(binaryForm, 0);
			}

			/// <summary>
			/// Converst a <see cref="QualifiedAce"/> object to a <see cref="ADAce"/> object.
			/// </summary>
			/// <param name="qualifiedAce">A QualifiedAce object representing either
			/// ACCESS_ALLOWED_ACE_TYPE or ACCESS_AUDIT_ACE_TYPE.</param>
			private static ADAce ConvertToADAce(QualifiedAce qualifiedAce)
			{
				Sid sid = new Sid(qualifiedAce.SecurityIdentifier);
				ADS_RIGHTS_ENUM accessMask = (ADS_RIGHTS_ENUM)qualifiedAce.AccessMask;
				bool deny = (qualifiedAce.AceQualifier == AceQualifier.AccessDenied);
				bool isInherited = (qualifiedAce.AceFlags & AceFlags.Inherited) != 0;

				// NOTE: It's a bad idea to display something like <unresolved SID type> as an account name, but
				//		 decided that it's better than hard fail. Would work for Exchange mailboxes, whose
				//		 security descriptors don't seem to use external security principals (e.g. in Microsoft AD).
				ADAce adAce = new ADAce(AdmObjectReference.CreateFromSid(sid), accessMask, deny, isInherited);

				ObjectAce objectAce = qualifiedAce as ObjectAce;
				// An extended right is recorded only when the mask includes control access and the
				// object ACE names a type. Control access with an empty type GUID leaves
				// ExtendedRight unset, so it reads as a plain ACE.
				if (objectAce != null && (accessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS) != 0)
					if (objectAce.ObjectAceType != Guid.Empty)
						if (objectAce.ObjectAceType == ExtendedRights.SendAs)
							adAce.ExtendedRight = ADAceExtendedRight.SendAs;
						else
							adAce.ExtendedRight = ADAceExtendedRight.Unsupported;

				return adAce;
			}

			/// <summary>
			/// Converst a <see cref="ADAce"/> object to a <see cref="QualifiedAce"/> object.
			/// </summary>
			/// <param name="adAce">An ADAce object.</param>
			private static QualifiedAce ConvertToQualifiedAce(ADAce adAce)
			{
				string principalName = AdmObjectReferenceExtender.ToPrincipalName(adAce.User);
				SecurityIdentifier sid;
				try
				{
					// The principal name must be in a form SecurityIdentifier accepts. Any parse
					// failure is rethrown as a DirectoryComException that carries the user
					// reference and the original message.
					sid = new SecurityIdentifier(principalName);
				}
				catch (Exception e)
				{
					var message = FormattedMessageUtils.EnsureAccuracy(string.Format(CultureInfo.CurrentCulture,
						AdsiStrings.ErrorConvertPrincipalToSidTemplate, adAce.User, e.Message));
					throw new DirectoryComException(
						message, ComHresult.FromWin32(8245));
				}
				AceQualifier aceQualifier = adAce.Deny ? AceQualifier.AccessDenied : AceQualifier.AccessAllowed;
				int accessMask = (int)adAce.AccessRights;
				// SendAs is the only extended right that can be written; any other value throws
				// NotSupportedException. New ACEs are always explicit (no inheritance flags).
				if (adAce.ExtendedRight.HasValue)
				{
					Guid extendedRightGuid;
					if (adAce.ExtendedRight.Value == Exchange.Security.ADAceExtendedRight.SendAs)
						extendedRightGuid = ExtendedRights.SendAs;
					else
						throw new NotSupportedException();

					return new ObjectAce(AceFlags.None, aceQualifier, accessMask, sid,
						ObjectAceFlags.ObjectAceTypePresent, extendedRightGuid, Guid.Empty,
						false, null);
				}
				else
					return new CommonAce(AceFlags.None, aceQualifier, accessMask, sid, false, null);
			}

			/// <summary>
			/// Removes the first non-inherited ACE that matches the specified one.
			/// </summary>
			private static void RemoveAce(RawSecurityDescriptor securityDescriptor, QualifiedAce aceToRemove)
			{
				// Do not remove inherited ACEs.
				// Remove only the first occurence of an ACE.

				int? aceIndex = null;
				for (int i = 0; i < securityDescriptor.DiscretionaryAcl.Count; i++)
				{
					QualifiedAce ace = securityDescriptor.DiscretionaryAcl[i] as QualifiedAce;
					if (ace == null)
						continue; // Ignore aces other than ACCESS_ALLOWED_ACE_TYPE and ACCESS_AUDIT_ACE_TYPE

					// Only explicit ACEs are candidates. An ACE must match on SID, qualifier
					// (allow or deny) and exact access mask; an ACE whose mask merely contains the
					// requested rights is not removed.
					if (!ace.IsInherited &&
						ace.SecurityIdentifier.Equals(aceToRemove.SecurityIdentifier) &&
						ace.AceQualifier == aceToRemove.AceQualifier &&
						ace.AccessMask == aceToRemove.AccessMask)
					{
						ObjectAce aceToRemoveObjectAce = aceToRemove as ObjectAce;
						ObjectAce currentObjectAce = ace as ObjectAce;
						// Both ACEs must be plain, or both must be object ACEs with the same
						// object type GUID. A plain ACE and an object ACE with equal masks never
						// match each other.
						if ((aceToRemoveObjectAce == null && currentObjectAce == null) ||
							(aceToRemoveObjectAce != null && currentObjectAce != null &&
							aceToRemoveObjectAce.ObjectAceType == currentObjectAce.ObjectAceType))
						{
							aceIndex = i;
							break;
						}
					}
				}

				// If nothing matches, removal quietly does nothing and no error is raised.
				if (aceIndex.HasValue)
				{
					securityDescriptor.DiscretionaryAcl.RemoveAce(aceIndex.Value);
				}
			}

			#endregion
		}

		#endregion

		#region Constants

		#region LegacyExchangeDN

		/// <summary>
		/// LegacyExchangeDN attribute values are always prefixed by a magic constant. This may let Exchange 2000
		/// recognize object types.
		/// </summary>
		public const string LegacyExchangeDnDisabledValue = "ADCDisabledMail";

		#endregion
		#region Email Address Policy

		public const string EmailAddressPolicyGuid = "{26491cfc-9e50-4857-861b-0cb8df22b5d7}";

		#endregion

		#endregion
		#region Constructors

		protected LegacyExchangeApi(IAdmObjectReferenceConverterFactory objectReferenceConverterFactory, IExchangeOperationCredentialProvider credentialProvider)
			: base(objectReferenceConverterFactory, credentialProvider)
		{
		}

		#endregion
		#region Main entry point

		protected sealed override bool TryExecuteOperation(CreateMailboxOperation operation)
		{
			if (!IsSupported(operation.StorageDatabase.Server.Version))
			{
				return false;
			}

			CreateMailbox(operation);
			return true;
		}

		protected sealed override bool TryExecuteOperation(DeleteMailboxOperation operation)
		{
			if (!IsSupported(operation.StorageDatabase.Server.Version))
			{
				return false;
			}

			DeleteMailbox(operation);

			return true;
		}

		protected override bool TryExecuteOperation(MailEnableOperation operation)
		{
			// The first server in the administrative group with a supported version is used, so
			// the order of the Servers collection decides which one is picked. If none is
			// supported, the operation is left for another implementation.
			ExchangeServer selectedServer = null;

			foreach (ExchangeServer exchangeServer in operation.AdministrativeGroup.Servers)
			{
				if (IsSupported(exchangeServer.Version))
				{
					selectedServer = exchangeServer;
					break;
				}
			}

			if (selectedServer == null)
			{
				return false;
			}

			MailEnable(operation, selectedServer);

			return true;
		}

		protected sealed override bool TryExecuteOperation(MailDisableOperation operation)
		{
			IAdmObject admObject = operation.TargetObject;
			bool isHiddenExchangeConfigurationObject = false;

			// Try get 'msExchVersion' attribute
			IAdmObject nonPipelinedAdmObject = admObject.AsNonPipelined();
			try
			{
				// This read only probes whether the attribute exists. It goes through the
				// non-pipelined object, and only a property-not-found error changes state; any
				// other COM error is swallowed and the object is treated as visible.
				nonPipelinedAdmObject.Get("msExchVersion");
			}
			catch (COMException ce)
			{
				if ((uint)ce.ErrorCode == ADsErr.E_ADS_PROPERTY_NOT_FOUND)
				{
					// 'msExchVersion' attribute is hidden for objects that do not have any mail attributes yet
					// (all exchange properties are hidden from admin tools)
					isHiddenExchangeConfigurationObject = true;
				}
			}

			HashSet<string> propsToKeep = null;
			if (isHiddenExchangeConfigurationObject)
			{
				// Keep 'msExchALObjectVersion' attribute if DC is clean and doesn't contain any unhidden
				// Exchange attributes (except 'msExchALObjectVersion').
				// This attribute is read-only in Exchange 5.5 SP4 and Exchange 2000.
				// Any write attempts produce exceptions.
				propsToKeep = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "msExchALObjectVersion" };
			}

			// Resetting happens before the legacyExchangeDN and msExchUserAccountControl writes
			// below, so those writes are not cleared by the reset.
			AdmExchangeHelper.ResetObjectProperties(admObject, ExchangePropertySets.PropertiesToResetOnMailDisable, propsToKeep);

			if (isHiddenExchangeConfigurationObject)
			{
				// Hidden objects get the disabled marker value and a zero account control, and
				// everything is committed once by the SetInfo call that follows.
				admObject.Put("legacyExchangeDN", LegacyExchangeDnDisabledValue);
				admObject.Put("msExchUserAccountControl", 0);
			}

			admObject.SetInfo();

			return true;
		}

		protected override bool TryExecuteOperation(GetMailParametersOperation operation)
		{
			// Skip recipient versions newer than Exchange 2000 - and let
			// AdmExchangeMailParametersBuilder validate operation.RecipientVersion instead
			if ((int)operation.RecipientVersion > (int)ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_2000)
			{
				return false;
			}

			if (!IsSupported(operation.RecipientVersion))
			{
				return false;
			}

			IAdmObjectReferenceConverter referenceConverter = CreateObjectIdNameTranslator(operation);
			ISecurityDescriptorProvider securityDescriptorProvider = CreateSecurityDescriptorProvider(operation);

			AdmExchangeMailParametersBuilder parametersBuilder;
			switch (operation.MailParametersType)
			{
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
					IMailboxUsageInfoFetcher usageInfoFetcher = CreateMailboxUsageInfoFetcher(operation);
					IAutoReplyConfigurationManager ooConfigurationManager = CreateAutoReplyConfigurationManager(operation);
					parametersBuilder = new AdmExchangeMailboxParametersBuilder(operation, referenceConverter,
						securityDescriptorProvider, usageInfoFetcher, ooConfigurationManager);
					break;

				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
					parametersBuilder = new AdmExchangeMailContactParametersBuilder(operation, referenceConverter, securityDescriptorProvider);
					break;

				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
					parametersBuilder = new AdmExchangeMailGroupParametersBuilder(operation, referenceConverter, securityDescriptorProvider);
					break;

				// External recipients are rejected with an error and are not declined, so no other
				// handler is tried for them.
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_EXTERNAL:
					throw new DirectoryComException(
						Adaxes.Resources.AdsiStrings.ErrorOperationNotSupportedForExchange2007,
						Interop.ComHresult.FromWin32(8245));

				// Unknown parameter types return false so that another implementation may try.
				default:
					return false;
			}

			parametersBuilder.BuildMailParameters();
			((ExchangeParametersContainer)parametersBuilder.MailParameters).MarkAllParametersAsUnmodified();
			operation.MailParameters = parametersBuilder.MailParameters;

			return true;
		}

		protected sealed override bool TryExecuteOperation(SetMailParametersOperation operation)
		{
			if ((int)operation.RecipientVersion > (int)ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_2000)
			{
				return false;
			}

			if (!IsSupported(operation.RecipientVersion))
			{
				return false;
			}

			ExecuteOperation(operation);

			return true;
		}

		protected virtual void ExecuteOperation(SetMailParametersOperation operation)
		{
			IAdmObjectReferenceResolver referenceResolver = AdmObjectReferenceResolver.Instance;
			SecurityDescriptorLegacyProviderBase securityDescriptorProvider = CreateSecurityDescriptorProvider(operation);
			IProxyAddressUniquenessQueries uniquenessQueries = ProxyAddressUniquenessQueries.Instance;

			AdmExchangeMailParametersPersister parametersPersister;
			switch (operation.MailParametersType)
			{
				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
					IAutoReplyConfigurationManager ooConfigurationManager = CreateAutoReplyConfigurationManager(operation);
					parametersPersister = new AdmExchangeMailboxParametersPersister(operation,
						referenceResolver, securityDescriptorProvider, uniquenessQueries, ooConfigurationManager);
					break;

				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
					parametersPersister = new AdmExchangeMailContactParametersPersister(operation,
						referenceResolver, securityDescriptorProvider, uniquenessQueries);
					break;

				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
					parametersPersister = new AdmExchangeMailGroupParametersPersister(operation,
						referenceResolver, securityDescriptorProvider, uniquenessQueries);
					break;

				case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_EXTERNAL:
					throw new DirectoryComException(
						Adaxes.Resources.AdsiStrings.ErrorOperationNotSupportedForExchange2007,
						Interop.ComHresult.FromWin32(8245));

				// Unknown parameter types save nothing, yet TryExecuteOperation still reports
				// success.
				default:
					return;
			}

			parametersPersister.SaveChanges();
		}

		#endregion
		#region Mailbox Creation and Deletion

		protected virtual void CreateMailbox(CreateMailboxOperation operation)
		{
			// Subclasses may drop properties from this list through RemovePersistentProperties, so
			// those keep their values across the reset. The list is a copy, so the shared property
			// set is not changed.
			List<string> propsToClear = ExchangePropertySets.PropertiesToResetOnMailboxDisable.ToList();
			RemovePersistentProperties(propsToClear, operation.StorageDatabase.Server);
			AdmExchangeHelper.ResetObjectProperties(operation.TargetObject, propsToClear, null);

			// Only Put calls are made here; committing the object is left to the caller.
			operation.TargetObject.Put("homeMDB", operation.StorageDatabase.DN.ToString());
			operation.TargetObject.Put("mDBUseDefaults", true);
			operation.TargetObject.Put("mailNickname", operation.Alias);

			string exchangeDomainServer = operation.StorageDatabase.Server.LegacyExchangeDN;
			// msExchHomeServerName is written only when the server has a legacy DN; otherwise the
			// reset leaves it cleared.
			if (!string.IsNullOrEmpty(exchangeDomainServer))
			{
				operation.TargetObject.Put("msExchHomeServerName", exchangeDomainServer);
			}

			operation.TargetObject.Put("msExchUserAccountControl", 0);
			// Each new mailbox gets a fresh random GUID, so re-creating a mailbox on the same user
			// never reuses the old GUID.
			operation.TargetObject.Put("msExchMailboxGuid", Guid.NewGuid().ToByteArray());
		}

		protected virtual void MailEnable(MailEnableOperation operation, ExchangeServer selectedServer)
		{
			IAdmObject admObject = operation.TargetObject;

			// On MailEnableGroup, check the groupType attribute value.
			if (operation.IsRecipientGroup && CanMailEnableOnlyUniversalGroups())
			{
				// The high bit (0x80000000) marks a security group. So a universal security group
				// is 0x80000008 and a universal distribution group is 0x8. Any other groupType is
				// rejected, while a missing groupType is allowed through.
				const int securityGroupConstant = unchecked((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP | unchecked((int)0x80000000));
				const int distributionGroupConstant = (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;

				int? groupType = null;

				try
				{
					groupType = (int)admObject.Get("groupType");
				}
				catch (COMException e)
				{
					if ((uint)e.ErrorCode != ADsErr.E_ADS_PROPERTY_NOT_FOUND)
					{
						throw;
					}
				}

				if (groupType.HasValue && groupType.Value != securityGroupConstant && groupType.Value != distributionGroupConstant)
				{
					throw new DirectoryComException(Adaxes.Resources.Strings.ErrorMailEnableGroupTypeInvalid, Interop.ComHresult.FromWin32(8245), null);
				}
			}

			List<string> propertiesToReset = ExchangePropertySets.PropertiesToResetOnMailDisable.ToList();
			RemovePersistentProperties(propertiesToReset, selectedServer);
			// Reset all exchange-specific properties since the object may be a none-mail-enabled object
			AdmExchangeHelper.ResetObjectProperties(admObject, propertiesToReset, null);

			if (operation.IsRecipientGroup)
			{
				admObject.Put("reportToOriginator", true);
			}
			else
			{
				string targetAddress = BuildTargetAddress(operation.MailAddressType, operation.MailAddress);
				admObject.Put("targetAddress", targetAddress);
				// 0x140000 is the combined plainText and usEncoding value.
				admObject.Put("internetEncoding", 0x140000); // plainText, usEncoding
			}

			admObject.Put("mailNickname", operation.Alias);
		}

		/// <summary>
		/// The base implementation keeps nothing. Overrides remove from the list any properties
		/// that must survive on the given server.
		/// </summary>
		protected virtual void RemovePersistentProperties(List<string> propertiesToClear, ExchangeServer exchangeServer)
		{
		}

		#endregion
		#region Helpers

		/// <summary>
		/// Exchange 5.5 SP4 and Exchange 2000 don't support the Universal group type for security groups,
		/// only allow to MailEnable universal groups.
		/// </summary>
		protected virtual bool CanMailEnableOnlyUniversalGroups()
		{
			return true;
		}

		protected static void DeleteMailboxImpl(IAdmObject user, HashSet<string> keepProps)
		{
			AdmExchangeHelper.ResetObjectProperties(user, ExchangePropertySets.PropertiesToResetOnMailboxDisable, keepProps);
		}

		protected static string BuildTargetAddress(string mailAddressType, string mailAddress)
		{
			return mailAddressType + ':' + mailAddress;
		}

		protected static List<AdmSearchResult> FindExchangeObjectsInOrganization(DN organizationDN, string containerRdn, string filter, string[] propertyNames)
		{
			// A copy of the organization DN is taken, so adding the leaf does not change the
			// caller's DN.
			DN baseDN = new DN(organizationDN);
			if (!string.IsNullOrEmpty(containerRdn))
			{
				baseDN.AddLeaf(containerRdn);
			}

			List<AdmSearchResult> searchResults = new List<AdmSearchResult>();
			string rootDseDnsHostName = DirectoryObjectInfo.GetObjectReplicaServerName(baseDN);
			// If no replica server can be found for the base DN, an empty list is returned and no
			// search is run.
			if (rootDseDnsHostName == null)
			{
				return searchResults;
			}
			DirectorySearcher searcher = new DirectorySearcher((ClientContext)null, false)
			{
				SearchParameters =
				{
					BaseObjectPath = new AdsPath(rootDseDnsHostName, baseDN.ToString()),
					Filter = filter,
					PageSize = AdsiHelper.GetServerMaxPageSize(rootDseDnsHostName)
				}
			};
			searcher.SearchParameters.PropertiesToLoad.AddRange(propertyNames);
			// Referrals are never chased, so objects held on other servers are left out of the
			// results.
			searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			foreach (AdmSearchResult result in searcher)
			{
				searchResults.Add(result);
			}

			return searchResults;
		}

		protected abstract IMailboxUsageInfoFetcher CreateMailboxUsageInfoFetcher(TargetObjectExchangeOperation operation);
		protected abstract IAutoReplyConfigurationManager CreateAutoReplyConfigurationManager(TargetObjectExchangeOperation operation);
		protected abstract SecurityDescriptorLegacyProviderBase CreateSecurityDescriptorProvider(TargetObjectExchangeOperation exchangeOperation);

		#endregion
		#region Shared abstract method implementations. To be called from the outer class.

		protected abstract bool IsSupported(ADM_EXCHANGE_VERSION version);
		protected abstract void DeleteMailbox(DeleteMailboxOperation operation);

		#endregion
	}
}
