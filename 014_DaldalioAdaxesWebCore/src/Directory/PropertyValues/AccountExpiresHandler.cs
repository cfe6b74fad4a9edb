/*
 * Intercepts a replace of accountExpires that carries no values and turns it into a modification
 * setting the timestamp to Never, written straight to the object; every other modification passes
 * unchanged to the next handler in the chain.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues;

/// <summary>
/// Handles the special "accountExpires" property value.
/// </summary>
[ServiceRegistration]
public class AccountExpiresHandler(IDirectoryPropertyValueHandler next) : DirectoryPropertyValueHandler(next)
{
	/// <inheritdoc/>
	public override Task<GetPropertyValuesResultDto> GetValuesAsync(
		Common.IDirectoryObject obj, ISet<string> properties)
	{
		return Next.GetValuesAsync(obj, properties);
	}

	/// <inheritdoc/>
	/// <remarks>
	/// Removes <c>accountExpires</c> replace with <c>null</c> values to reset the property.
	/// </remarks>
	public override void SetModifications(
		IDictionary<string, DirectoryPropertyModificationDto> modifications, Common.IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(modifications, nameof(modifications));
		ArgumentNullException.ThrowIfNull(obj, nameof(obj));

		// Only a Replace whose values are null or empty counts as a reset; Append, Delete or a
		// Replace carrying a value fall through to Next untouched.
		if (modifications.TryGetValue("accountExpires", out var mod)
			&& mod.Operation == DirectoryPropertyOperationType.Replace
			&& mod.Values.IsNullOrEmpty())
		{
			var legacyResetMod = new DirectoryPropertyModificationDto(
				"accountExpires", new TimestampDto(global::Daldalio.Adaxes.Models.Directory.TimestampKind.Never));

			obj.PutModifications([legacyResetMod]);
			// Removing the entry stops later handlers from writing the empty replace as well.
			modifications.Remove("accountExpires");
		}

		Next.SetModifications(modifications, obj);
	}
}
