/*
 * Stores Entra ID sync results for a directory object as one serialized string in its
 * "adm-LastSyncResult" attribute. Every read deserializes the whole list, and every change
 * rewrites the whole list. Update and remove therefore follow a read, modify, write sequence.
 * Entries are identified by their sync type plus domain name, compared case-insensitively. Writes
 * are only staged with IADs.Put, and nothing here commits them.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Management
{
internal static class AdmSelfServiceClientEntraIdSyncHelper
{
	public static IAdmSelfServiceClientEntraIdSyncResult[] GetLastResults(IAdmObject obj)
	{
		// A missing attribute yields the empty-string default instead of an error; that text goes
		// straight to the deserializer.
		string data = AdsiHelper.GetAttributeValue<string>(obj, "adm-LastSyncResult", string.Empty, false);
		return SelfServiceClientEntraIdSyncResultsDocument.Deserialize(data);
	}
	public static IAdmSelfServiceClientEntraIdSyncResult[] GetLastResults(IAdmObject obj, string domainName)
	{
		List<IAdmSelfServiceClientEntraIdSyncResult> list = new List<IAdmSelfServiceClientEntraIdSyncResult>();
		IAdmSelfServiceClientEntraIdSyncResult[] lastResults = GetLastResults(obj);
		foreach (IAdmSelfServiceClientEntraIdSyncResult res in lastResults)
		{
			// Ordinal, case-insensitive match, so a stored "Corp.Local" is returned for
			// "corp.local"; a null domainName matches only entries whose DomainName is also null.
			if (StringComparer.OrdinalIgnoreCase.Equals(domainName, res.DomainName))
			{
				list.Add(res);
			}
		}
		return list.ToArray();
	}
	public static void SetLastResults(IAdmObject obj, IEnumerable<IAdmSelfServiceClientEntraIdSyncResult> value)
	{
		string serializedVal = SelfServiceClientEntraIdSyncResultsDocument.Serialize(value);
		((IADs)obj).Put("adm-LastSyncResult", serializedVal);
	}
	/// <summary>
	/// Replaces matching entries in place, keeping list order, and appends newItem at the end when
	/// nothing matches. If two stored entries share the same type and domain, both are replaced,
	/// and newItem then appears twice.
	/// </summary>
	public static void UpdateLastResult(IAdmObject obj, IAdmSelfServiceClientEntraIdSyncResult newItem)
	{
		List<IAdmSelfServiceClientEntraIdSyncResult> list = new List<IAdmSelfServiceClientEntraIdSyncResult>();
		bool found = false;
		IAdmSelfServiceClientEntraIdSyncResult[] lastResults = GetLastResults(obj);
		foreach (IAdmSelfServiceClientEntraIdSyncResult res in lastResults)
		{
			if (CompareResults(res, newItem))
			{
				list.Add(newItem);
				found = true;
			}
			else
			{
				list.Add(res);
			}
		}
		if (!found)
		{
			// No entry for this type and domain existed yet, so the result is added as a new
			// entry.
			list.Add(newItem);
		}
		SetLastResults(obj, list);
	}
	/// <summary>
	/// Builds a probe result holding only type and domain so the shared key comparison can be
	/// reused. Every matching entry is dropped, and the list is written back even when nothing was
	/// removed.
	/// </summary>
	public static void RemoveLastResult(IAdmObject obj, ADM_PSSCLIENTENTRASYNCTYPE_ENUM type, string domainName)
	{
		List<IAdmSelfServiceClientEntraIdSyncResult> list = new List<IAdmSelfServiceClientEntraIdSyncResult>();
		AdmSelfServiceClientEntraIdSyncResult itemToRemove = new AdmSelfServiceClientEntraIdSyncResult(type, domainName);
		IAdmSelfServiceClientEntraIdSyncResult[] lastResults = GetLastResults(obj);
		foreach (IAdmSelfServiceClientEntraIdSyncResult res in lastResults)
		{
			if (!CompareResults(res, itemToRemove))
			{
				list.Add(res);
			}
		}
		SetLastResults(obj, list);
	}
	/// <summary>
	/// Key equality for stored results: sync type must be equal and domain names must match
	/// ignoring case.
	/// </summary>
	private static bool CompareResults(IAdmSelfServiceClientEntraIdSyncResult a, IAdmSelfServiceClientEntraIdSyncResult b)
	{
		return (a.Type == b.Type) && StringComparer.OrdinalIgnoreCase.Equals(a.DomainName, b.DomainName);
	}
}
}
