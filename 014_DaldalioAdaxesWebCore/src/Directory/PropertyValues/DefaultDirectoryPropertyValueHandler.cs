/*
 * Ends the handler chain: reads the requested properties from the directory object and writes
 * whatever modifications earlier handlers left in the dictionary.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues;

/// <summary>
/// Passes null as the next handler, so nothing follows it.
/// </summary>
[ServiceRegistration]
public class DefaultDirectoryPropertyValueHandler() : DirectoryPropertyValueHandler(null)
{
	/// <inheritdoc/>
	public override async Task<GetPropertyValuesResultDto> GetValuesAsync(
		IDirectoryObject obj, ISet<string> properties)
	{
		ArgumentNullException.ThrowIfNull(obj, nameof(obj));
		ArgumentNullException.ThrowIfNull(properties, nameof(properties));

		// An empty set skips the directory read and yields a result with a null collection, not an
		// empty one.
		if (properties.Count == 0)
			return new GetPropertyValuesResultDto(null);

		var dirProps = await obj.GetPropertiesAsync([.. properties]);
		var values = new Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection();
		foreach (var pair in dirProps)
			values[pair.Key] = pair.Value;
		return new GetPropertyValuesResultDto(values);
	}

	/// <inheritdoc/>
	public override void SetModifications(
		IDictionary<string, DirectoryPropertyModificationDto> modifications, IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(modifications, nameof(modifications));
		ArgumentNullException.ThrowIfNull(obj, nameof(obj));

		if (modifications.Count == 0)
			return;

		// All remaining modifications go to the object in one call; the empty case returns above
		// without calling it.
		obj.PutModifications(modifications.Values);
	}
}
