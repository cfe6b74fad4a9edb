/*
 * Maps an on-premise directory property to a SyntaxIdentifier using two static tables that are
 * built once, when the class is first used. Detect first looks up the property name in a
 * case-insensitive name table, so a listed name overrides whatever the schema says. Otherwise it
 * builds a composite key from the schema oid, xomSyntax and xomObjectClass and looks that key up
 * in the syntax table. A Binary match whose lower and upper range both equal the GUID size becomes
 * Guid, and anything that matches nothing becomes Unknown. Nothing in the class changes either
 * table after it is built.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Detector of syntax of properties for on-premise Active Directory
	/// </summary>
	static class OnPremisePropertySyntaxDetector
	{
		/// <summary>
		/// Static field initializers run in textual order when the type is first touched.
		/// Dictionary.Add throws on a duplicate key, so a duplicated entry in either builder fails
		/// type initialization, and every later call to Detect then throws
		/// TypeInitializationException.
		/// </summary>
		static readonly Dictionary<OnPremiseSyntaxIdentifier, SyntaxIdentifier> syntaxId2SyntaxMap = CreateSyntaxId2SyntaxMap();
		/// <summary>
		/// Keys are compared with OrdinalIgnoreCase, so "C" and "c" hit the same entry. Entries
		/// here take precedence over the schema-based table.
		/// </summary>
		static readonly Dictionary<string, SyntaxIdentifier> property2SyntaxMap = CreateProperty2SyntaxMap();

		/// <summary>
		/// Composite lookup key. Two keys match only when all three parts match: the oid is
		/// compared without regard to case, and the byte arrays are compared through
		/// ByteArrayComparer.Default rather than by default reference equality.
		/// </summary>
		readonly struct OnPremiseSyntaxIdentifier
		{
			readonly string oid;
			readonly int xomSyntax;
			readonly byte[] xomObjectClass;

			public OnPremiseSyntaxIdentifier(string oid, int xomSyntax, byte[] xomObjectClass)
			{
				this.oid = oid;
				this.xomSyntax = xomSyntax;
				this.xomObjectClass = xomObjectClass;
			}

			/// <summary>
			/// Boxed comparison path. Null, or a value of any other type, is never equal, because
			/// the is-check fails for both.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is OnPremiseSyntaxIdentifier)
				{
					OnPremiseSyntaxIdentifier other = (OnPremiseSyntaxIdentifier) obj;
					return Equals(other);
				}
				return false;
			}

			/// <summary>
			/// Combines the three part hashes with multiply-by-397 and XOR. It uses the same
			/// comparers as Equals, so equal keys hash alike, which Dictionary depends on.
			/// Arithmetic is unchecked by default, so overflow simply wraps.
			/// </summary>
			public override int GetHashCode()
			{
				return ((StringComparer.OrdinalIgnoreCase.GetHashCode(oid)*397) ^ xomSyntax)*397
				       ^ ByteArrayComparer.Default.GetHashCode(xomObjectClass);
			}

			/// <summary>
			/// Typed overload, called from Equals(object) after the unboxing cast, that does the
			/// real three-part comparison.
			/// </summary>
			bool Equals(OnPremiseSyntaxIdentifier other)
			{
				return
					string.Equals(oid, other.oid, StringComparison.OrdinalIgnoreCase) &&
					xomSyntax == other.xomSyntax &&
					ByteArrayComparer.Default.Equals(xomObjectClass, other.xomObjectClass);
			}
		}

		static Dictionary<OnPremiseSyntaxIdentifier, SyntaxIdentifier> CreateSyntaxId2SyntaxMap()
		{
			Dictionary<OnPremiseSyntaxIdentifier, SyntaxIdentifier> map =
				new Dictionary<OnPremiseSyntaxIdentifier, SyntaxIdentifier>();
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.1", 127, new byte[] {43, 12, 2, 135, 115, 28, 0, 133, 74}),
					new SyntaxIdentifier(SyntaxType.DN));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.7", 127, new byte[] {86, 6, 1, 2, 5, 11, 29}),
					new SyntaxIdentifier(SyntaxType.DN));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.3", 27, null), new SyntaxIdentifier(SyntaxType.CaseExactString));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.2", 6, null), new SyntaxIdentifier(SyntaxType.String));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.4", 20, null), new SyntaxIdentifier(SyntaxType.String));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.12", 64, null), new SyntaxIdentifier(SyntaxType.String));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.13", 127, new byte[] {43, 12, 2, 135, 115, 28, 0, 133, 92}),
					new SyntaxIdentifier(SyntaxType.String));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.5", 19, null), new SyntaxIdentifier(SyntaxType.PrintableString));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.5", 22, null), new SyntaxIdentifier(SyntaxType.PrintableString));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.6", 18, null), new SyntaxIdentifier(SyntaxType.NumericString));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.7", 127, new byte[] {42, 134, 72, 134, 247, 20, 1, 1, 1, 11}),
					new SyntaxIdentifier(SyntaxType.DNWithBinary));
			// DN with String
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.14", 127, new byte[] {42, 134, 72, 134, 247, 20, 1, 1, 1, 12}),
					new SyntaxIdentifier(SyntaxType.DNWithString));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.14", 127, new byte[] {43, 12, 2, 135, 115, 28, 0, 133, 62}),
					new SyntaxIdentifier(SyntaxType.DNWithString));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.10", 4, null), new SyntaxIdentifier(SyntaxType.Binary));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.10", 127, new byte[] {42, 134, 72, 134, 247, 20, 1, 1, 1, 6}),
					new SyntaxIdentifier(SyntaxType.Binary));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.8", 1, null), new SyntaxIdentifier(SyntaxType.Boolean));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.9", 2, null), new SyntaxIdentifier(SyntaxType.Int32));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.9", 10, null), new SyntaxIdentifier(SyntaxType.Int32));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.11", 23, null),
					new SyntaxIdentifier(SyntaxType.DateTime, SyntaxIdentifier.PropertyGeneratedValue));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.11", 24, null), new SyntaxIdentifier(SyntaxType.DateTime));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.15", 66, null),
					new SyntaxIdentifier(SyntaxType.SecurityDescriptor));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.16", 65, null), new SyntaxIdentifier(SyntaxType.Int64));
			map.Add(new OnPremiseSyntaxIdentifier("2.5.5.17", 4, null), new SyntaxIdentifier(SyntaxType.Sid));

			return map;
		}


		/// <summary>
		/// Builds the name-override table. Every key must be unique ignoring case, including names
		/// taken from AttributeNames.TimestampAttributes, or Add throws during type initialization.
		/// </summary>
		static Dictionary<string, SyntaxIdentifier> CreateProperty2SyntaxMap()
		{
			Dictionary<string, SyntaxIdentifier> map = new Dictionary<string, SyntaxIdentifier>(StringComparer.OrdinalIgnoreCase);
			map.Add(PropertyNames.UserParameters, new SyntaxIdentifier(SyntaxType.UserParameters));
			map.Add(PropertyNames.UnicodePwd, new SyntaxIdentifier(SyntaxType.UnicodePwd));
			map.Add(PropertyNames.O365AccountInitialPassword, new SyntaxIdentifier(SyntaxType.StringPassword));
			map.Add(
				PropertyNames.UserOrGroupThatCanJoinComputerToDomain,
				new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.GroupType, new SyntaxIdentifier(SyntaxType.GroupType));
			map.Add("adm-AzureGroupType", new SyntaxIdentifier(SyntaxType.AzureADGroupType));
			map.Add(PropertyNames.LogonHours, new SyntaxIdentifier(SyntaxType.LogonHours));
			map.Add(PropertyNames.UserAccountControl, new SyntaxIdentifier(SyntaxType.UserAccountControl));
			map.Add(
				PropertyNames.ExchangeRecipientTypeDetails,
				new SyntaxIdentifier(SyntaxType.ExchangeRecipientTypeDetails));
			map.Add(
				PropertyNames.ExchangeRemoteRecipientType,
				new SyntaxIdentifier(SyntaxType.ExchangeRemoteRecipientType));
			map.Add(
				PropertyNames.ExchangeRecipientDisplayType,
				new SyntaxIdentifier(SyntaxType.ExchangeRecipientDisplayType));
			map.Add("visibility",
				new SyntaxIdentifier(SyntaxType.GroupVisibility));
			map.Add(PropertyNames.InstanceType, new SyntaxIdentifier(SyntaxType.InstanceType));
			map.Add(PropertyNames.MachineRole, new SyntaxIdentifier(SyntaxType.MachineRole));
			map.Add(PropertyNames.SystemFlags, new SyntaxIdentifier(SyntaxType.SystemFlags));
			map.Add(PropertyNames.SupportedEncryptionTypes, new SyntaxIdentifier(SyntaxType.SupportedEncryptionTypes));
			map.Add(PropertyNames.SamAccountType, new SyntaxIdentifier(SyntaxType.SamAccountType));
			map.Add(PropertyNames.UserAccountControlComputed, new SyntaxIdentifier(SyntaxType.UserAccountControlComputed));
			map.Add(PropertyNames.DirectoryType, new SyntaxIdentifier(SyntaxType.DirectoryType));
			map.Add(PropertyNames.GroupMembershipType, new SyntaxIdentifier(SyntaxType.MembershipType));
			map.Add("mDBOverHardQuotaLimit", new SyntaxIdentifier(SyntaxType.Int32QuantifiedSize));
			map.Add("mDBOverQuotaLimit", new SyntaxIdentifier(SyntaxType.Int32QuantifiedSize));
			map.Add("mDBStorageQuota", new SyntaxIdentifier(SyntaxType.Int32QuantifiedSize));
			map.Add(PropertyNames.SubmissionContLength, new SyntaxIdentifier(SyntaxType.Int32QuantifiedSize));
			map.Add(PropertyNames.DelivContLength, new SyntaxIdentifier(SyntaxType.Int32QuantifiedSize));
			map.Add(PropertyNames.DelegatedMsaState, new SyntaxIdentifier(SyntaxType.DelegatedMsaState));
			map.Add(PropertyNames.ApprovalState, new SyntaxIdentifier(SyntaxType.ApprovalRequestState));
			map.Add("msExchArchiveQuota", new SyntaxIdentifier(SyntaxType.Int64QuantifiedSize));
			map.Add("msExchArchiveWarnQuota", new SyntaxIdentifier(SyntaxType.Int64QuantifiedSize));
			map.Add("garbageCollPeriod", new SyntaxIdentifier(SyntaxType.Int32PeriodSecondsAsDays));
			map.Add(PropertyNames.ManagedPasswordInterval, new SyntaxIdentifier(SyntaxType.Int32PeriodDaysAsDays));
			map.Add(PropertyNames.Photo, new SyntaxIdentifier(SyntaxType.Image));
			map.Add(PropertyNames.JpegPhoto, new SyntaxIdentifier(SyntaxType.Image));
			map.Add("thumbnailPhoto", new SyntaxIdentifier(SyntaxType.Image));
			map.Add("thumbnailLogo", new SyntaxIdentifier(SyntaxType.Image));
			map.Add(PropertyNames.ManagedObjectsGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ApprovalRequestorGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ProcessedByGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.TargetObjectGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.TargetObjectParentGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.BusinessUnitMembersGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ObjectGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add("parentGUID", new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.SchemaIDGUID, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.AttributeSecurityGUID, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.NetbootGUID, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.SiteGUID, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.SiteFolderGUID, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add("msExchArchiveGUID", new SyntaxIdentifier(SyntaxType.Guid));
			map.Add("msExchDisabledArchiveGUID", new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.mS_DS_ConsistencyGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ExchangeOnPremiseObjectGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ExchangeOnPremisesOrganizationGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ExchangeEdgeSyncSourceGuid, new SyntaxIdentifier(SyntaxType.Guid));
			map.Add(PropertyNames.ExchangeMasterAccountSid, new SyntaxIdentifier(SyntaxType.Sid));
			// Each timestamp attribute gets Timestamp, except AccountExpires, which gets its own
			// type. The check is case-insensitive to match the dictionary's comparer. These names
			// are added after the explicit entries above, so a name that also appears above would
			// be a duplicate key.
			foreach (string name in AttributeNames.TimestampAttributes)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(name, PropertyNames.AccountExpires))
				{
					map.Add(name, new SyntaxIdentifier(SyntaxType.AccountExpires));
					continue;
				}
				map.Add(name, new SyntaxIdentifier(SyntaxType.Timestamp));
			}
			map.Add(PropertyNames.TelephoneNumber, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.OtherTelephone, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.FacsimileTelephoneNumber, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.OtherFacsimileTelephoneNumber, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.Mobile, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.OtherMobile, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.HomePhone, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.OtherHomePhone, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.Pager, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.OtherPager, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.IPPhone, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.OtherIPPhone, new SyntaxIdentifier(SyntaxType.Phone));
			map.Add(PropertyNames.Mail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.InitiatorEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.InitiatorManagerEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.InitiatorSecretaryEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.InitiatorAssistantEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.ManagerEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.SecretaryEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.AssistantEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.ManagedByEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.MemberEmail, new SyntaxIdentifier(SyntaxType.Email));
			map.Add(PropertyNames.InitiatorDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorDomainDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorSecretaryDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorAssistantDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorManagerDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.ParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.DomainDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.ManagerParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.ManagedByParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.SecretaryParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.AssistantParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorManagerParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorSecretaryParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add(PropertyNames.InitiatorAssistantParentDN, new SyntaxIdentifier(SyntaxType.DN));
			map.Add("c", new SyntaxIdentifier(SyntaxType.Country));
			map.Add(PropertyNames.O365AccountLocation, new SyntaxIdentifier(SyntaxType.Country));
			map.Add(PropertyNames.UserPrincipalName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.InitiatorUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.InitiatorAssistantUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.InitiatorSecretaryUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.InitiatorManagerUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.ManagerUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.SecretaryUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.AssistantUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.ManagedByUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.MemberUserName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.AzureUserPrincipalName, new SyntaxIdentifier(SyntaxType.Username));
			map.Add(PropertyNames.SamAccountName, new SyntaxIdentifier(SyntaxType.SamAccountName));
			map.Add(PropertyNames.O365AccountLicenses, new SyntaxIdentifier(SyntaxType.M365Licenses));
			map.Add(PropertyNames.GroupMembershipRulesXml, new SyntaxIdentifier(SyntaxType.MembershipRules));
			map.Add(PropertyNames.GroupMembershipUpdateScheduleXml, new SyntaxIdentifier(SyntaxType.RecurrencePattern));
			map.Add(PropertyNames.UserWorkstations, new SyntaxIdentifier(SyntaxType.LogonWorkstations));
			map.Add("msExchMailboxTemplateLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchRBACPolicyLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchSharingPolicyLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchAddressBookPolicyLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchUMRecipientDialPlanLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchUMTemplateLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchMobileMailboxPolicyLink", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("msExchOWAPolicy", new SyntaxIdentifier(SyntaxType.SystemDN));
			map.Add("homeMDB",
				new SyntaxIdentifier(SyntaxType.MailboxDatabaseDN));
			map.Add("msExchArchiveDatabaseLink",
				new SyntaxIdentifier(SyntaxType.MailboxDatabaseDN));
			map.Add(PropertyNames.DistinguishedName, new SyntaxIdentifier(SyntaxType.DistinguishedName));
			return map;
		}

		public static SyntaxIdentifier Detect(
			string propertyName, string oid, int xomSyntax, byte[] xomObjectClass, int? rangeLower, int? rangeUpper)
		{
			SyntaxIdentifier syntaxId;
			if (property2SyntaxMap.TryGetValue(propertyName, out syntaxId))
			{
				return syntaxId;
			}
			// Hashing this key calls StringComparer.OrdinalIgnoreCase.GetHashCode on oid, which
			// throws ArgumentNullException for a null oid.
			OnPremiseSyntaxIdentifier key = new OnPremiseSyntaxIdentifier(oid, xomSyntax, xomObjectClass);
			if (syntaxId2SyntaxMap.TryGetValue(key, out syntaxId))
			{
				// In these nullable comparisons a null bound is never equal to GuidSize, so only
				// attributes with both bounds present and equal to it become Guid. Only Binary
				// matches are narrowed, so a Sid entry with the same bounds stays Sid.
				if (syntaxId.Type == SyntaxType.Binary &&
				    rangeLower == ActiveDirectoryConst.GuidSize &&
				    rangeUpper == ActiveDirectoryConst.GuidSize)
				{
					return new SyntaxIdentifier(SyntaxType.Guid);
				}
				return syntaxId;
			}
			// A miss in both tables is reported as Unknown rather than thrown.
			return new SyntaxIdentifier(SyntaxType.Unknown);
		}
	}
}
