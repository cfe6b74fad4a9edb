using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues;

/// <summary>
/// Manages the special "c" attribute for copping with its restrictions in Active Directory.
/// </summary>
[ServiceRegistration]
public class CountryHandler(IDirectoryPropertyValueHandler next, IResourceProvider resources)
	: DirectoryPropertyValueHandler(next)
{
	private readonly IResourceProvider resources = resources;

	/// <inheritdoc/>
	public override Task<GetPropertyValuesResultDto> GetValuesAsync(
		Common.IDirectoryObject obj, ISet<string> properties)
	{
		return Next.GetValuesAsync(obj, properties);
	}

	/// <inheritdoc/>
	/// <remarks>
	/// In AD/ADLDS the "c" attribute is a special case the can only be replaced or cleared all at once along with
	/// "co" and "countryCode" attributes. Moreover, the caller can signal an empty country name only using
	/// DirectoryPropertyOperationType.Replace operation with null/empty values, so it's safe to assume that in that
	/// case if there's any property modification in `modifications` for "c" is just to be cleared - no matter
	/// what the operation is.
	/// </remarks>
	public override void SetModifications(
		IDictionary<string, DirectoryPropertyModificationDto> modifications, Common.IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(modifications, nameof(modifications));
		ArgumentNullException.ThrowIfNull(obj, nameof(obj));

		// The entry is removed only when this handler applied it; otherwise it stays for the next
		// handlers.
		if (modifications.TryGetValue("c", out var mod)
			&& TrySetCountryModification(mod, obj))
		{
			modifications.Remove("c");
		}

		Next.SetModifications(modifications, obj);
	}

	private bool TrySetCountryModification(DirectoryPropertyModificationDto modification, Common.IDirectoryObject obj)
	{
		// Null values count as empty, so a cleared country arrives here as a null code.
		var modValues = modification.Values ?? [ ];
		string? countryCode = null;

		if (modValues.Length != 0)
		{
			// More than one value cannot map to a single country, so it is left untouched for
			// later handlers.
			if (modValues.Length > 1)
				return false;

			// A non-string single value yields null and is treated as a clear.
			countryCode = modValues[0] as string;
		}

		var dirType = obj.DirectoryType;
		List<DirectoryPropertyModificationDto> mods = [ ];

		if (countryCode == null)
		{
			// Adding or deleting nothing is a no-op, yet it still reports handled so the entry is
			// dropped.
			if (modification.Operation == DirectoryPropertyOperationType.Append ||
				modification.Operation == DirectoryPropertyOperationType.Delete)
			{
				return true;
			}

			// Clearing resets c, co and countryCode together, since the directory only accepts
			// them changed as a group.
			mods.Add(new DirectoryPropertyModificationDto("c", (string?)null));
			mods.Add(new DirectoryPropertyModificationDto("co", (string?)null));
			// Entra ID has no countryCode attribute, so it is written only for other directories.
			if (dirType != DirectoryType.AzureAD)
				mods.Add(new DirectoryPropertyModificationDto("countryCode", 0));
			obj.PutModifications(mods);
			
			return true;
		}

		mods.Add(new DirectoryPropertyModificationDto(
			"c", countryCode) { Operation = modification.Operation });

		// The display name comes from localized resources; an unknown code gives a null co value.
		string? countryName = GetCountryName(countryCode);
		mods.Add(new DirectoryPropertyModificationDto(
			"co", countryName) { Operation = modification.Operation });

		if (dirType != DirectoryType.AzureAD)
		{
			int countryId = GetCountryCode(countryCode);
			// Deleting the country sets the numeric code to 0 rather than deleting the value.
			if (modification.Operation == DirectoryPropertyOperationType.Delete)
				countryId = 0;

			mods.Add(new DirectoryPropertyModificationDto("countryCode", countryId));
		}

		obj.PutModifications(mods);

		return true;
	}

	private string? GetCountryName(string cValue)
	{
		var cKey = $"Countries.{cValue}";
		string? cCaption = resources.GetString(cKey);
		if (string.IsNullOrEmpty(cCaption))
			return null;

		return cCaption;
	}


	/// <summary>
	/// Unrecognized ISO names map to 0, the same value used for a cleared country.
	/// </summary>
	private static int GetCountryCode(string cValue)
	{
		if (!CountryCodeMap.Instance.IsoNameToCountryCode(cValue, out int countryCode))
			return 0;

		return countryCode;
	}
}
