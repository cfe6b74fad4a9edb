/*
 * Provides the base for chained property value handlers: each keeps a reference to the next
 * handler, and helpers let subclasses add properties to a read request, strip them from results
 * and pull a single replace value out of a modification. An extension turns a modification
 * collection into the case-insensitive dictionary the handlers take.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using System.Diagnostics.CodeAnalysis;
using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues;

public abstract class DirectoryPropertyValueHandler : IDirectoryPropertyValueHandler
{
	/// <summary>
	/// Null marks the end of the chain, as the default handler passes it.
	/// </summary>
	private readonly IDirectoryPropertyValueHandler? next;

	protected DirectoryPropertyValueHandler(IDirectoryPropertyValueHandler? next) => this.next = next;
	
	/// <inheritdoc/>
	public IDirectoryPropertyValueHandler? Next => next;

    /// <inheritdoc/>
    public abstract Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj, ISet<string> properties);

	/// <inheritdoc/>
	public abstract void SetModifications(
		IDictionary<string, DirectoryPropertyModificationDto> modifications, IDirectoryObject obj);

	/// <summary>
	/// Adds all missing properties from <paramref name="requiredProps"/> collection to
	/// <paramref name="properties"/> collection.
	/// </summary>
	/// <returns>
	/// A list containing all properties in <paramref name="requiredProps"/> that were not present in
	/// <paramref name="properties"/> and are added by this method call.
	/// </returns>
	protected static IList<string> AddMissingProperties(ISet<string> properties, IEnumerable<string> requiredProps)
	{
		ArgumentNullException.ThrowIfNull(properties, nameof(properties));
		ArgumentNullException.ThrowIfNull(requiredProps, nameof(requiredProps));

		var appendedProps = new List<string>();
		foreach (var reqProp in requiredProps)
		{
			// ISet.Add returns false for a name already present, so only newly added names are
			// reported; for properties {cn} and required [cn, mail], the set becomes {cn, mail}
			// and the result is [mail].
			if (properties.Add(reqProp))
				appendedProps.Add(reqProp);
		}
		return appendedProps;
	}
	
	/// <summary>
	/// Removes the specified properties from the <paramref name="properties"/> collection.
	/// </summary>
	protected static void RemoveProperties(
		DirectoryPropertyCollection properties, IEnumerable<string> propertiesToRemove)
	{
		ArgumentNullException.ThrowIfNull(properties, nameof(properties));
		ArgumentNullException.ThrowIfNull(propertiesToRemove, nameof(propertiesToRemove));

		foreach (var propToRemove in propertiesToRemove)
			properties.Remove(propToRemove);
	}

	protected static T ExtractSingleValueToReplace<T>(DirectoryPropertyModificationDto mod)
	{
		ArgumentNullException.ThrowIfNull(mod, nameof(mod));

		// Throws unless the operation is Replace with exactly one value of type T; null Values
		// makes the length test null, which is not 1, so the indexing is never reached.
		if (mod.Operation != DirectoryPropertyOperationType.Replace ||
			mod.Values?.Length != 1 ||
			mod.Values[0] is not T obj)
		{
			throw new NotSupportedException();
		}

		return obj;
	}

}

internal static class DirectoryPropertyValueHandlerExtensions
{
	public static void SetModifications(
		this IDirectoryPropertyValueHandler instance,
		ICollection<DirectoryPropertyModificationDto> mods,
		IDirectoryObject obj)
	{
		var modsDict = new Dictionary<string, DirectoryPropertyModificationDto>(
			mods.Count, StringComparer.OrdinalIgnoreCase);

		// TryAdd keeps the first modification for each name, ignoring case, so a later entry for
		// the same property is dropped.
		foreach (var mod in mods)
			modsDict.TryAdd(mod.PropertyName, mod);

		instance.SetModifications(modsDict, obj);
	}
}
