namespace Daldalio.Adaxes.Management.WebInterface;

/// <summary>
/// Defines a context suitable for serializing UI configuration.
/// </summary>
public interface IBeforeSerializationContext
{
	/// <summary>
	/// Returns an ID of UI type that corresponds to the passed name/id.
	/// </summary>
	/// <param name="nameOrId">A name or ID of any object (i.e. a report).</param>
	/// <returns>The corresponding UI type ID.</returns>
	string ConvertToWebUITypeId(string nameOrId);
}
