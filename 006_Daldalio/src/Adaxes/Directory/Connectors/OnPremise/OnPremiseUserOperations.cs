/*
 * Carries out user, computer and home-directory actions for the on-premises connector, mostly by
 * handing work to helper objects. Each home-directory method builds an operation object with a new
 * OnPremiseObjectOperationCredentialProvider and runs its Execute at once, ignoring the result.
 * The other methods read attributes through Connector and decide from them. They compute an
 * inactivity span, with a ping check for computers, and add a DACL grant for joining a computer to
 * the domain. They also pick a reason to revoke an authentication ticket and set up the Microsoft
 * 365 account of a synced user. The three Create* overrides supply the password, Lync and
 * Microsoft 365 helpers to the base class.
 */
using System;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	using AdsAccessMask = Daldalio.Adaxes.Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM;

	/// <summary>
	/// Binds the base user operations to the on-premises connector and to its password, Lync and
	/// Microsoft 365 helper types through the generic arguments.
	/// </summary>
	internal class OnPremiseUserOperations : DirectoryConnectorUserOperations
		<
			OnPremiseDirectoryConnector,
			OnPremisePasswordOperations,
			OnPremiseLyncOperations,
			OnPremiseM365Operations
		>
	{
		public OnPremiseUserOperations(OnPremiseDirectoryConnector connector)
			: base(connector)
		{
		}

		public override void CreateHomeDirectory(
			AdsPath objectPath,
			string directoryPath, string driveLetter,
			ADM_USERACCESSPERMISSION_ENUM permissionsForAccess, bool inheritPermissionsFromParent, bool setUserAsOwnerArg,
			DirectoryConnectorOperationContext context)
		{
			new CreateHomeDirectoryOperation(
					objectPath,
					context,
					new OnPremiseObjectOperationCredentialProvider(),
					directoryPath, driveLetter,
					permissionsForAccess, inheritPermissionsFromParent, setUserAsOwnerArg)
				.Execute();
		}

		public override void MoveHomeDirectory(
			AdsPath objectPath,
			string destinationFolderPath, string nameOfShare,
			DirectoryConnectorOperationContext context)
		{
			new MoveHomeDirectoryOperation(objectPath, context, new OnPremiseObjectOperationCredentialProvider(), destinationFolderPath, nameOfShare)
				.Execute();
		}

		public override void DeleteHomeDirectory(
			AdsPath objectPath, ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition,
			DirectoryConnectorOperationContext context)
		{
			new DeleteHomeDirectoryOperation(objectPath, context, new OnPremiseObjectOperationCredentialProvider(), homeDirectoryDeleteCondition)
				.Execute();
		}

		public override void ShareHomeDirectory(
			AdsPath objectPath,
			string nameOfShare, string shareComment, int concurrentConnectionsLimit,
			ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone, ADM_USERACCESSPERMISSION_ENUM permissionsForUser,
			DirectoryConnectorOperationContext context)
		{
			new ShareHomeDirectoryOperation(
					objectPath,
					context,
					new OnPremiseObjectOperationCredentialProvider(),
					nameOfShare, shareComment, concurrentConnectionsLimit, permissionsForEveryone, permissionsForUser)
				.Execute();
		}

		public override void DeleteShare(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			new DeleteHomeDirectoryShareOperation(objectPath, context, new OnPremiseObjectOperationCredentialProvider()).Execute();
		}

		public override void ArchiveHomeDirectory(
			AdsPath objectPath,
			string archiveFilePathArg, int compressionLevelArg,
			DirectoryConnectorOperationContext context)
		{
			new ArchiveHomeDirectoryOperation(
					objectPath,
					context,
					new OnPremiseObjectOperationCredentialProvider(),
					archiveFilePathArg,
					compressionLevelArg)
				.Execute();
		}

		/// <summary>
		/// Takes the last-activity date of the directory object and, when a synced cloud object
		/// exists, combines it with that object's date. Returns the time elapsed since then,
		/// measured against local DateTime.Now.
		/// </summary>
		public override TimeSpan GetApproximateInactiveAccountDuration(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			// dnsHostName is read later by IsComputerAliveByPing when the object turns out to be a
			// computer.
			string[] properties = new[]
			{
				"createTimeStamp", "lastLogonTimestamp", "pwdLastSet",
				"objectClass", "dnsHostName"
			};
			AdmSearchResult adObject = Connector.GetObject(objectPath, properties, false, context);
			// The cloud object's attribute list uses whenCreated where the directory list uses
			// createTimeStamp. A null result is handled below by using the directory date alone.
			AdmSearchResult aadObject = DirectoryConnectorProvider.Instance.OnPremiseConnector.GetAzureADSyncedObject(
				objectPath,
				new[]
				{
					"whenCreated", "lastLogonTimestamp", "pwdLastSet"
				},
				true,
				context);

			DateTime activityDate = GetApproximateInactiveAccountDuration(adObject);
			if (aadObject != null)
			{
				DateTime aadActivityDate = GetApproximateInactiveAccountDuration(aadObject);
				// CalculateMaxInactivityDurationValue decides which of the two dates is kept.
				activityDate = CalculateMaxInactivityDurationValue(activityDate, aadActivityDate);
			}
			TimeSpan span = DateTime.Now.Subtract(activityDate);

			//When domain controller could not obtain actual time of last logon time stamp updating,
			//last logon time stamp could be written with significant lag. It could lead to accounts incorrect classification.
			//Logon by some script or scheduled task doesn't update last logon time stamp too.
			//In this case, we check whether such computer is actually alive.
			if (span.TotalDays > 7 && // If time is not exceeded more than week - no checking is required.
				StringComparer.OrdinalIgnoreCase.Equals("computer", adObject.ObjectType) &&
				IsComputerAliveByPing(adObject))
			{
				span = TimeSpan.Zero;
			}

			return span;
		}

		/// <summary>
		/// Grants the given SID a fixed set of rights on the object. It reads the security
		/// descriptor with only the DACL requested, inserts the new ACEs into it and writes it back
		/// with the same mask.
		/// </summary>
		public override void SetUserOrGroupThatCanJoinComputerToDomain(AdsPath objectPath, Sid sid, DirectoryConnectorOperationContext context)
		{
			RawSecurityDescriptor rsd = Connector.GetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, context);

			RawAcl rawAcl = rsd.DiscretionaryAcl;

			// unchecked lets the combined mask convert to int even when its high bit is set, as
			// the generic read right sets it. This ACE is not object-specific, so it covers the
			// whole object.
			var commonAce = new CommonAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				unchecked((int)(
					AdsAccessMask.ADS_RIGHT_GENERIC_READ |
					AdsAccessMask.ADS_RIGHT_DELETE |
					AdsAccessMask.ADS_RIGHT_DS_DELETE_TREE)),
				sid.SecurityIdentifier, false, null);
			rawAcl.InsertAce(commonAce);

			// Each ObjectAce below targets one GUID: validated writes for the DNS host name and
			// the SPN, then write-property on two property sets and on the sAMAccountName, display
			// name and description attributes. Guid.Empty leaves the inherited object type unset,
			// and AceFlags.None keeps each grant from passing down to child objects.
			ObjectAce objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_SELF,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				ValidatedWrites.ValidatedDnsHostName,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);

			objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_SELF,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				ValidatedWrites.ValidatedSpn,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);

			objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_WRITE_PROP,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				PropertySets.UserAccountRestrictions,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);

			objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_WRITE_PROP,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				PropertySets.UserLogon,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);

			objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_WRITE_PROP,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				AttributeGuids.SamAccountName,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);

			objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_WRITE_PROP,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				AttributeGuids.DisplayName,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);
			
			objectAce = new ObjectAce(
				AceFlags.None,
				AceQualifier.AccessAllowed,
				(int)AdsAccessMask.ADS_RIGHT_DS_WRITE_PROP,
				sid.SecurityIdentifier,
				ObjectAceFlags.ObjectAceTypePresent,
				AttributeGuids.Description,
				Guid.Empty, false, null);
			rawAcl.InsertAce(objectAce);

			// Nothing is written until every ACE is in place, so an exception while building the
			// ACEs leaves the stored DACL as it was.
			Connector.SetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, rsd, context);
		}

		/// <summary>
		/// Checks run in the order disabled, expired, then password state, and the first match is
		/// returned. Null means no reason to revoke was found.
		/// </summary>
		public override AuthTicketRevokeReason? GetAuthTicketRevokeReason(AdsPath objectPath, AuthenticationTicketInfo ticket, DirectoryConnectorOperationContext context)
		{
			string[] properties = { "userAccountControl", "accountExpires", "pwdLastSet" };
			AdmSearchResult searchResult = Connector.GetObject(objectPath, properties, false, context);

			ADS_USER_FLAG_ENUM userAccountControl = (ADS_USER_FLAG_ENUM)searchResult.GetValue<int>("userAccountControl");
			if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
			{
				return AuthTicketRevokeReason.AccountDisabled;
			}
			
			long accountExpires = searchResult.GetValue<long>("accountExpires");
			if (AdsiHelper.IsAccountExpired(accountExpires))
			{
				return AuthTicketRevokeReason.AccountExpired;
			}
			
			// If no password verification time is recorded, IssuedAtUtc is used, but only when
			// every application on the ticket used credentials. All is true for an empty
			// collection, so a ticket with no applications also falls back to IssuedAtUtc.
			DateTime? ticketDateTime = ticket.PasswordVerifiedAtUtc;
			if (!ticketDateTime.HasValue)
			{
				if (ticket.Applications.All(x => x.Value.AuthType == AuthenticationType.Credentials))
				{
					ticketDateTime = ticket.IssuedAtUtc;
				}
			}

			if (ticketDateTime.HasValue)
			{
				long pwdLastSet = searchResult.GetValue<long>("pwdLastSet");
				// An unspecified pwdLastSet on an account whose password can expire means a new
				// password must be set. When the password never expires, this case gives no
				// reason.
				if (AdsLargeInteger.IsUnspecified(pwdLastSet))
				{
					if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0)
					{
						return AuthTicketRevokeReason.PasswordMustBeChanged;
					}
				}
				else if (!AdsLargeInteger.IsUnspecified(pwdLastSet) && !AdsLargeInteger.IsNever(pwdLastSet)) 
				{
					// pwdLastSet and ToFileTime both count 100-nanosecond file-time units, so
					// adding skew.Ticks keeps the units aligned. Example: with a skew of zero the
					// adjusted skew is minus one second. A password set half a second after the
					// ticket time then does not revoke it, while one set two seconds after does.
					TimeSpan skew = Connector.GetTimeSkew(objectPath.Server, context).Subtract(TimeSpan.FromSeconds(1));
					if (pwdLastSet + skew.Ticks > ticketDateTime.Value.ToFileTime())
					{
						return AuthTicketRevokeReason.PasswordReset;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Factory overrides called by the base class to build its helpers. The Microsoft 365
		/// helper also receives the shared API and mailer factory instances.
		/// </summary>
		protected override OnPremisePasswordOperations CreatePasswordOperations()
		{
			return new OnPremisePasswordOperations(Connector);
		}

		protected override OnPremiseLyncOperations CreateLyncOperations()
		{
			return new OnPremiseLyncOperations(Connector);
		}

		protected override OnPremiseM365Operations CreateM365Operations()
		{
			return new OnPremiseM365Operations(Connector, M365ApiFactory.Instance, MailerFactory.Instance);
		}

		/// <summary>
		/// Creates or updates the Microsoft 365 account for a directory user, copying the account's
		/// disabled state and the given password. A newly created cloud object is also stamped with
		/// the directory object's GUID.
		/// </summary>
		public void CreateAzureADSyncedUser(AdsPath objectPath, string password, PreCreateAzureADObjectInfo objInfo,
		                                    Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context)
		{
			Guid? objectId = M365Operations.GetM365ObjectId(objectPath, tenantProvider, context);
			if (objectId.HasValue)
			{
				//Nothing to do for alias object that already links to AAD account - password was already set
				return;
			}

			string[] properties = { "userAccountControl", "objectGuid", "pwdLastSet" };
			AdmSearchResult searchResult = Connector.GetObject(objectPath, properties, false, context);
			Guid? objGuid = searchResult.GetObjectGuid();
			if (!objGuid.HasValue)
			{
				//should not be here
				return;
			}

			var userAccountControl = (ADS_USER_FLAG_ENUM) searchResult.GetValue<int>("userAccountControl");
			// Sign-in is blocked exactly when the directory account has the disabled flag.
			var m365Properties = new AdmM365AccountProperties()
				{
					SignInBlocked = ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0),
					InitialPassword = password
				};

			// A pwdLastSet of zero requests a password change at next logon. Any other value
			// leaves MustChangePwdAtNextLogon at its default.
			long pwdLastSet = searchResult.GetValue<long>("pwdLastSet");
			if (pwdLastSet == 0)
			{
				m365Properties.MustChangePwdAtNextLogon = true;
			}

			SetM365AccountPropertiesResult result = M365Operations.SetProperties(objectPath, m365Properties, objInfo.Tenant, context);
			// Only a cloud object created by this call gets adm-AzurePreCreatedFromGuid, holding
			// the directory GUID as its byte array. An object that already existed is not stamped.
			if (result.ObjectCreated)
			{
				var backendStore = new AzureADObjectBackendStore(objInfo.AzureDomain);
				backendStore.SaveProperties(result.ObjectId, new PropertyModification("adm-AzurePreCreatedFromGuid", 
					ADSTYPEENUM.ADSTYPE_OCTET_STRING, 
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, 
					objGuid.Value.ToByteArray()));
			}
		}

		/// <summary>
		/// Checking whether a computer is reachable by ICMP (e.g. it exists in the domain).
		/// If computer is reachable, most likely, it is online.
		/// </summary>
		/// <param name="obj">Computer search result.</param>
		/// <returns>True if computer respond by ping; otherwise, false.</returns>
		private static bool IsComputerAliveByPing(AdmSearchResult obj)
		{
			// A missing or empty dnsHostName returns false without pinging. Any exception from the
			// blocking Ping.Send, such as an unresolvable name, is swallowed and also yields
			// false.
			string dnsHostName = null;
			if (obj.ContainsProperty("dnsHostName"))
			{
				dnsHostName = obj.GetValue<string>("dnsHostName");
			}

			if (!string.IsNullOrEmpty(dnsHostName))
			{
				using (var ping = new System.Net.NetworkInformation.Ping())
				{
					try
					{
						System.Net.NetworkInformation.PingReply reply = ping.Send(dnsHostName);
						if (reply != null && reply.Status == System.Net.NetworkInformation.IPStatus.Success)
						{
							return true;
						}
					}
					catch (Exception)
					{
					}
				}
			}

			return false;
		}
	}
}
