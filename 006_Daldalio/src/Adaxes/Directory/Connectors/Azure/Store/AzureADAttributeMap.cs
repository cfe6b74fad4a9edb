/*
 * Translates attribute names between the backend store and Azure AD using two case-insensitive
 * dictionaries, one built by inverting the other. Names found in neither map pass through
 * unchanged. Backend attributes mapped to null have no Azure counterpart, and the backend-to-Azure
 * lookup returns null for them.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	internal static class AzureADAttributeMap
	{
		/// <summary>
		/// AD LDS attribute to AzureAD attribute
		/// </summary>
		public static readonly Dictionary<string, string?> FromBackendMap = new(StringComparer.OrdinalIgnoreCase)
		{
			{ "whenCreated", null },
			{ "whenChanged", null },
			{ "objectGuid", null },
			{ "objectSid", null },
			{ "isDeleted", null },
			{ "otherWellKnownObjects", null },
			{ "adm-AzureDeltaRequestUrls", null },
			{ "adm-AzureLastSyncError", null },
			{ "adm-AzureLastSyncTime", null },
			{ "adm-AzureLastSyncUpdateTime", null },
			{ "adm-AzureSyncSchemaVersion", null },
			{ "adm-AzureLastSyncOwnerVersion", null },
			{ "adm-AzurePhotoHash", null },
			{ "adm-ObjectID", "objectGuid" },
			{ "adm-ObjectSid", "objectSid" },
			{ "adm-AzureWhenCreated", "whenCreated" },
			{ "adm-AzureWhenChanged", "whenChanged" },
			{ "adm-AzureIsDeleted", "isDeleted" },
			{ "adm-AzureIsDeletedPermanently", null },
			{ "adm-AzurePwdLastSet", "pwdLastSet" },
			{ "adm-AzureLastLogonTimestamp", "lastLogonTimestamp" },
			{ "adm-AzureManagedBy", "adm-ManagedByList" },
			{ "adm-AzureManagedObjects", null },
			{ "assignedLicenses", null },
			{ "userType", null },
			{ "adm-AzureUserPrincipalName", "userPrincipalName" },
			// Service properties used during restoring deleted user or group from another domain
			{ "adm-AzureWaitingForSyncAfterRestore", null },
			{ "adm-AzureRestoreTo", null },
			{ "signInSessionsValidFromDateTime", null },
		};

		/// <summary>
		/// AzureAD attribute to AD LDS attribute
		/// </summary>
		public static readonly Dictionary<string, string?> ToBackendMap = InvertMap(FromBackendMap);

		/// <summary>
		/// Looks the name up in the inverted map, so "objectGuid" becomes "adm-ObjectID". A name
		/// absent from the map, such as "displayName", is returned as given.
		/// </summary>
		public static string ToBackendAttribute(string attrName)
		{
			if (ToBackendMap.TryGetValue(attrName, out var backendAttrName))
			{
				return backendAttrName;
			}
			return attrName;
		}

		/// <summary>
		/// Maps "adm-AzurePwdLastSet" to "pwdLastSet". A key mapped to null, such as "whenCreated",
		/// yields null rather than the input. A name not in the map comes back unchanged.
		/// </summary>
		public static string FromBackendAttribute(string attrName)
		{
			if (FromBackendMap.TryGetValue(attrName, out var azureAttrName))
			{
				return azureAttrName;
			}
			return attrName;
		}

		/// <summary>
		/// Runs from the ToBackendMap static initializer, which works only because FromBackendMap
		/// is declared above it and static field initializers run in textual order. Entries with
		/// null values are dropped. When two keys share a value, the first key enumerated wins.
		/// </summary>
		private static Dictionary<string, string?> InvertMap(Dictionary<string, string?> map)
		{
			Dictionary<string, string?> inverted = new(StringComparer.OrdinalIgnoreCase);
			foreach (var kvp in map)
			{
				if (kvp.Value != null)
				{
					if (!inverted.ContainsKey(kvp.Value))
						inverted.Add(kvp.Value, kvp.Key);
				}
			}
			return inverted;
		}
	}
}
