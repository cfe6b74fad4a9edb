/*
 * Turns directory search results into typed object DTOs and tells callers which properties a
 * search must load for that. GetPropertiesToLoad starts from the common property set and adds
 * account or group attributes for each requested type. CreateObject maps objectClass values to a
 * type code through the class map and builds the matching DTO, falling back to a general DTO when
 * no class matches. Account-like objects get account and password status decoded from
 * userAccountControl flags and timestamps. Groups are read from either Azure or on-premises
 * attributes. Every property read goes through GetValue, which takes the first value and converts
 * it, so a property that was not loaded yields a default instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Service;

public class DirectoryObjectDtoFactory : IDirectoryObjectDtoFactory
{
	/// <summary>
	/// Loaded for every type, because CreateObject reads the identity, display name, directory type
	/// and deleted-object data from these for all objects.
	/// </summary>
	private static readonly string[] commonProperties =
	[
		"objectGuid",
		"objectClass",
		"dn",
		"displayName",
		"adm-DirectoryType",
		"isDeleted",
		"lastKnownParent",
		"msDS-LastKnownRDN"
	];

	/// <summary>
	/// These feed GetAccountStatus and GetPasswordStatus, so they are needed by every type code
	/// that goes through SetAccountStatus.
	/// </summary>
	private static readonly string[] accountProperties =
	[
		"userAccountControl",
		"msDS-User-Account-Control-Computed",
		"accountExpires",
		"pwdLastSet",
		"msDS-UserPasswordExpiryTimeComputed"
	];

	/// <summary>
	/// Keys are matched case-insensitively, and several classes share one code. A class that is not
	/// listed maps to General through GetObjectTypeCode, and its keys also serve as "every type"
	/// when GetPropertiesToLoad receives no types.
	/// </summary>
	private static readonly Dictionary<string, DirectoryObjectTypeCode> objectTypesMap =
		new Dictionary<string, DirectoryObjectTypeCode>(StringComparer.OrdinalIgnoreCase)
		{
			["user"] = DirectoryObjectTypeCode.User,
			["inetOrgPerson"] = DirectoryObjectTypeCode.User,
			["contact"] = DirectoryObjectTypeCode.Contact,
			["computer"] = DirectoryObjectTypeCode.Computer,
			["group"] = DirectoryObjectTypeCode.Group,
			["domainDns"] = DirectoryObjectTypeCode.DomainDns,
			["msDS-ManagedServiceAccount"] = DirectoryObjectTypeCode.ManagedServiceAccount,
			["msDS-GroupManagedServiceAccount"] = DirectoryObjectTypeCode.ManagedServiceAccount,
			["msDS-DelegatedManagedServiceAccount"] = DirectoryObjectTypeCode.ManagedServiceAccount,

			["adm-RoomMailbox"] = DirectoryObjectTypeCode.ResourceMailbox,
			["adm-EquipmentMailbox"] = DirectoryObjectTypeCode.ResourceMailbox,
			["adm-LinkedMailbox"] = DirectoryObjectTypeCode.LinkedMailbox,
			["adm-PublicFolderMailbox"] = DirectoryObjectTypeCode.PublicFolderMailbox,
			["adm-SystemMailbox"] = DirectoryObjectTypeCode.SystemMailbox,
		};

	/// <inheritdoc/>
	public string[] GetPropertiesToLoad(params string[] objectTypes)
	{
		HashSet<string> propertyNames = new HashSet<string>(commonProperties, StringComparer.OrdinalIgnoreCase);

		// A null or empty argument means every mapped class, so the result is the union of all
		// extra property sets.
		IEnumerable<string> objectTypeNames =
			objectTypes is null || objectTypes.Length <= 0
			? objectTypesMap.Keys : objectTypes;

		foreach (string objectType in objectTypeNames)
		{
			// Unknown type names resolve to General and add nothing beyond the common properties.
			switch (GetObjectTypeCode(objectType))
			{
				case DirectoryObjectTypeCode.User:
				case DirectoryObjectTypeCode.ResourceMailbox:
				case DirectoryObjectTypeCode.LinkedMailbox:
				case DirectoryObjectTypeCode.PublicFolderMailbox:
				case DirectoryObjectTypeCode.SystemMailbox:
				case DirectoryObjectTypeCode.ManagedServiceAccount:

					propertyNames.UnionWith(accountProperties);
					break;
				case DirectoryObjectTypeCode.Computer:

					propertyNames.UnionWith(accountProperties);
					// Computers also need msDS-isRODC, which CreateObject uses with
					// userAccountControl to decide ComputerType.
					propertyNames.Add("msDS-isRODC");
					break;
				case DirectoryObjectTypeCode.Group:

					// Both the on-premises and the Azure branch of CreateGroup read from this set,
					// so all four attributes are requested whatever the directory type.
					propertyNames.Add("groupType");
					propertyNames.Add("adm-GroupMembershipType");
					propertyNames.Add("adm-AzureSecurityEnabled");
					propertyNames.Add("adm-AzureGroupType");
					break;
				default:
					break;
			}
		}

		// The HashSet removes duplicates added by several types; the order of the returned array
		// is not defined.
		return propertyNames.ToArray();
	}

	/// <inheritdoc/>
	public DirectoryObjectDto CreateObject(AdmSearchResult searchResult)
	{
		Utils.ExceptionHelper.ThrowIfNull(searchResult, nameof(searchResult));

		string dn = searchResult.GetObjectDN();
		string objectType = searchResult.ObjectType;
		// A result without a GUID gets Guid.Empty instead of failing.
		Guid guid = searchResult.GetObjectGuid() ?? Guid.Empty;

		Directory.DirectoryType directoryType =
			GetValue(searchResult, "adm-DirectoryType", Directory.DirectoryType.OnPremise);

		DirectoryObjectDto? result = null;
		// If objectClass was not loaded, the single ObjectType value is used as the class list.
		string[] objectClasses = searchResult.GetPropertyValues<string>("objectClass") ?? [objectType];

		// The loop scans from the last class to the first and keeps the first one that has a
		// specific DTO. For example, with a class list ending in "user, computer", the computer
		// entry is reached first, so the object becomes a computer DTO and not a user DTO.
		for (int i = objectClasses.Length - 1; i >= 0; i--)
		{
			result = CreateObject(
				guid, dn, objectType, directoryType, GetObjectTypeCode(objectClasses[i]), searchResult);

			if (result != null)
				break;
		}
		if (result is null)
		{
			// No class in the list mapped to a specific type, so a plain general DTO is used.
			result = new DirectoryObjectDto(guid, dn, objectType, DirectoryObjectTypeCode.General);
		}

		result.DisplayName = searchResult.GetPropertyValue<string?>("displayName");
		// An absent or empty displayName falls back to the search result's default display name.
		if (string.IsNullOrEmpty(result.DisplayName))
		{
			result.DisplayName = searchResult.GetDefaultDisplayName();
		}
		// Set after construction so that specialized and general DTOs alike carry the directory
		// type.
		result.DirectoryType = directoryType;

		if (searchResult.IsDeleted)
		{
			string? parentDn = GetValue<string?>(searchResult, "lastKnownParent");
			// When msDS-LastKnownRDN is missing, the display name resolved above stands in as the
			// RDN.
			string rdn = GetValue<string?>(searchResult, "msDS-LastKnownRDN") ?? result.DisplayName;

			// The third argument is true when the DTO has no domain name.
			result.DeletedObjectInfo = new DeletedObjectInfo(
				parentDn, rdn, string.IsNullOrEmpty(result.DomainName));
		}
		return result;
	}

	private static DirectoryObjectDto? CreateObject(
		Guid guid, string dn, string objectType, Directory.DirectoryType directoryType,
		DirectoryObjectTypeCode typeCode, AdmSearchResult searchResult)
	{
		switch (typeCode)
		{
			case DirectoryObjectTypeCode.User:
				return SetAccountStatus(new DirectoryUserDto(guid, dn, objectType), searchResult);

			case DirectoryObjectTypeCode.Contact:
				return new DirectoryContactDto(guid, dn, objectType);

			case DirectoryObjectTypeCode.Computer:
				// A computer counts as a domain controller when the server-trust flag is set in
				// userAccountControl or msDS-isRODC is true; missing values read as 0 or false.
				bool isRODC = (GetValue<int>(searchResult, "userAccountControl") & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0
					|| GetValue<bool>(searchResult, "msDS-isRODC");

				return SetAccountStatus(
					new DirectoryComputerDto(guid, dn) { ComputerType = isRODC ? DirectoryComputerType.DomainController : DirectoryComputerType.WorkstationOrServer },
					searchResult);

			case DirectoryObjectTypeCode.Group:
				// Groups take no account or password status, unlike the other account-like types.
				return CreateGroup(guid, dn, directoryType, searchResult);

			case DirectoryObjectTypeCode.DomainDns:
				return new DirectoryDomainDnsDto(guid, dn);

			case DirectoryObjectTypeCode.ManagedServiceAccount:
				return SetAccountStatus(new ManagedServiceAccountDto(guid, dn, objectType), searchResult);

			case DirectoryObjectTypeCode.ResourceMailbox:
				return SetAccountStatus(new DirectoryResourceMailboxDto(guid, dn, objectType), searchResult);

			case DirectoryObjectTypeCode.LinkedMailbox:
				return SetAccountStatus(new DirectoryLinkedMailboxDto(guid, dn, objectType), searchResult);

			case DirectoryObjectTypeCode.PublicFolderMailbox:
				return SetAccountStatus(new DirectoryPublicFolderMailboxDto(guid, dn, objectType), searchResult);

			case DirectoryObjectTypeCode.SystemMailbox:
				return SetAccountStatus(new DirectorySystemMailboxDto(guid, dn, objectType), searchResult);

			default:
				// Returning null lets the public CreateObject try the next objectClass value.
				return null;
		}
	}

	private static DirectoryGroupDto CreateGroup(Guid guid, string dn, Directory.DirectoryType directoryType, AdmSearchResult searchResult)
	{
		DirectoryGroupType groupType;
		DirectoryGroupScope groupScope;
		AzureADGroupType azureGroupType;
		bool isSystem;

		// For Azure groups, the security flag alone chooses Security or Distribution, the scope is
		// always Global, and the group is never marked as system.
		if (directoryType == Directory.DirectoryType.AzureAD)
		{
			groupType = GetValue<bool>(searchResult, "adm-AzureSecurityEnabled")
				? DirectoryGroupType.Security : DirectoryGroupType.Distribution;
			groupScope = DirectoryGroupScope.Global;
			azureGroupType = GetValue<AzureADGroupType>(searchResult, "adm-AzureGroupType");
			isSystem = false;
		}
		else
		{
			// A missing groupType reads as 0, and both group type and scope are then decoded from
			// that 0.
			int value = GetValue<int>(searchResult, "groupType");
			groupType = AdsiConvert.ExtractGroupType(value);
			groupScope = AdsiConvert.ExtractGroupScope(value);
			azureGroupType = AzureADGroupType.Unknown;
			// The lowest bit of groupType alone decides IsSystem.
			isSystem = (value & 0x1) != 0;
		}

		DirectoryGroupDto group = new DirectoryGroupDto(guid, dn)
		{
			GroupType = groupType,
			GroupScope = groupScope,
			MembershipType = GetValue<GroupMembershipType>(searchResult, "adm-GroupMembershipType"),
			AzureGroupType = azureGroupType,
			IsSystem = isSystem
		};
		return group;
	}

	private static T SetAccountStatus<T>(T result, AdmSearchResult searchResult)
		where T : DirectoryObjectDto
	{
		// Both statuses are computed for every type, but they are only stored on the four DTO
		// kinds checked below; any other DTO comes back unchanged.
		DirectoryAccountStatusDto status = GetAccountStatus(searchResult);
		DirectoryPasswordStatusDto passwordStatus = GetPasswordStatus(searchResult);

		if (result is DirectoryUserDto user)
		{
			user.AccountStatus = status;
			user.PasswordStatus = passwordStatus;
		}
		else if (result is DirectoryComputerDto computer)
		{
			computer.AccountStatus = status;
			computer.PasswordStatus = passwordStatus;
		}
		else if (result is ManagedServiceAccountDto serviceAccount)
		{
			serviceAccount.AccountStatus = status;
			serviceAccount.PasswordStatus = passwordStatus;
		}
		else if (result is DirectoryMailboxDto mailbox)
		{
			mailbox.AccountStatus = status;
			mailbox.PasswordStatus = passwordStatus;
		}
		return result;
	}

	private static DirectoryAccountStatusDto GetAccountStatus(AdmSearchResult searchResult)
	{
		ADS_USER_FLAG_ENUM flags = (ADS_USER_FLAG_ENUM)GetValue<int>(searchResult, "userAccountControl");
		int computedFlags = GetValue<int>(searchResult, "msDS-User-Account-Control-Computed");

		bool isDisabled = (flags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0;
		// The lockout state comes from the computed attribute, not from userAccountControl.
		bool isLocked = (computedFlags & (int)ADS_USER_FLAG_ENUM.ADS_UF_LOCKOUT) != 0;

		// A missing accountExpires, or one that is not a specific time, gives a null expiration
		// date.
		DateTime? expirationDate = ToDateTime(GetTimestamp(searchResult, "accountExpires"));

		return new DirectoryAccountStatusDto(isDisabled, isLocked, expirationDate);
	}

	private static DirectoryPasswordStatusDto GetPasswordStatus(AdmSearchResult searchResult)
	{
		TimestampDto? lastChange = GetTimestamp(searchResult, "pwdLastSet");
		DateTime? lastChangeDate = ToDateTime(lastChange);
		ADS_USER_FLAG_ENUM flags = (ADS_USER_FLAG_ENUM)GetValue<int>(searchResult, "userAccountControl");

		DirectoryPasswordExpirationStatus expirationStatus;
		DateTime? expirationDate;

		// The first matching case wins. For example, an account with both the don't-expire and
		// smart-card flags reports NeverExpires.
		if ((flags & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0)
		{
			expirationStatus = DirectoryPasswordExpirationStatus.NeverExpires;
			expirationDate = null;
		}
		else if ((flags & ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED) != 0)
		{
			expirationStatus = DirectoryPasswordExpirationStatus.NoExpirySmartCardRequired;
			expirationDate = null;
		}
		else if ((flags & ADS_USER_FLAG_ENUM.ADS_UF_INTERDOMAIN_TRUST_ACCOUNT) != 0)
		{
			expirationStatus = DirectoryPasswordExpirationStatus.NoExpiryInterdomainTrustAccount;
			expirationDate = null;
		}
		else if (lastChange != null && lastChange.Value.Kind == TimestampKind.Unspecified)
		{
			// This case applies when pwdLastSet holds a timestamp whose kind is Unspecified.
			expirationStatus = DirectoryPasswordExpirationStatus.NoExpiryMustBeChanged;
			expirationDate = null;
		}
		else
		{
			// Otherwise the expiry comes from the computed attribute; if that attribute is missing
			// or not a specific time, the password is reported as never expiring.
			expirationDate = ToDateTime(GetTimestamp(searchResult, "msDS-UserPasswordExpiryTimeComputed"));
			expirationStatus = expirationDate is null
				? DirectoryPasswordExpirationStatus.NeverExpires
				: DirectoryPasswordExpirationStatus.Expires;
		}
		return new DirectoryPasswordStatusDto(lastChangeDate, expirationStatus, expirationDate);
	}

	private static DirectoryObjectTypeCode GetObjectTypeCode(string? objectType)
	{
		// A null or unmapped class name gives General, never an exception.
		if (objectType == null
			|| !objectTypesMap.TryGetValue(objectType, out DirectoryObjectTypeCode typeCode))
		{
			typeCode = DirectoryObjectTypeCode.General;
		}
		return typeCode;
	}

	/// <summary>
	/// The stored value is converted in this order: null gives defaultValue, a value already of
	/// type T is returned as is, enums go through Enum.ToObject, and anything else goes through
	/// Convert.ChangeType. For example, a stored int 1 requested as bool becomes true, while an
	/// unconvertible value throws.
	/// </summary>
	private static T? GetValue<T>(AdmSearchResult searchResult, string propertyName, T? defaultValue = default)
	{
		object? value = GetValue(searchResult, propertyName);
		if (value is null)
			return defaultValue;

		if (value is T typedValue)
			return typedValue;

		Type t = typeof(T);
		if (t.IsEnum)
			return (T)Enum.ToObject(t, value);

		return (T)Convert.ChangeType(value, typeof(T));
	}

	private static object? GetValue(AdmSearchResult searchResult, string propertyName)
	{
		// A property that is absent, or present with no values, reads as null; for multi-valued
		// properties only the first value is used.
		if (!searchResult.Properties.Contains(propertyName))
			return null;

		AdmSearchResultProperty property = searchResult.Properties[propertyName];
		if (property.Values.Count != 0)
		{
			return property.Values[0];
		}
		return null;
	}

	private static TimestampDto? GetTimestamp(AdmSearchResult searchResult, string propertyName)
	{
		object? value = GetValue(searchResult, propertyName);
		if (value is null)
			return null;

		// A TimestampDto or DateTime is used directly; any other raw value is converted with the
		// Timestamp syntax.
		if (value is TimestampDto timestamp)
			return timestamp;

		if (value is DateTime date)
			return new TimestampDto(date);

		return (TimestampDto)DirectoryPropertyValueConverter.ToDtoValue(
			value, SyntaxType.Timestamp);
	}

	private static DateTime? ToDateTime(TimestampDto? timestamp)
	{
		// Only a timestamp of the Specific kind yields a date; a null timestamp or any other kind
		// gives null.
		return timestamp != null && timestamp.Value.Kind == TimestampKind.Specific
			? timestamp.Value.SpecificValue
			: null;
	}
}
