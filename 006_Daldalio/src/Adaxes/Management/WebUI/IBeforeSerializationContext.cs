namespace Daldalio.Adaxes.Management.WebUI;

/// <summary>
/// Defines a context suitable for serializing a web UI configuration (the AdmWebUI* settings).
/// </summary>
public interface IBeforeSerializationContext
{
	/// <summary>
	/// Returns an ID of the web UI type that corresponds to the passed name/id.
	/// </summary>
	/// <param name="nameOrId">A name or ID of a web UI type.</param>
	/// <returns>The corresponding web UI type ID.</returns>
	string ConvertToWebUITypeId(string nameOrId);
}
