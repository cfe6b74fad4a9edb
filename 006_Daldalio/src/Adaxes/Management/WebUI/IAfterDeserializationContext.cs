using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebUI;

/// <summary>
/// Context after a web UI configuration (the AdmWebUI* settings) is deserialized.
/// </summary>
internal interface IAfterDeserializationContext : WebInterface.IReportArgumentsBuilder
{
	string SerializedValue { get; }

	/// <summary>
	/// Collects object references to resolve later instead of resolving them right away.
	/// </summary>
	void AddAdmObjectReferencesToResolve(ICollection<AdmObjectReference> items);
	void AddAdmObjectReferencesToResolve(AdmObjectReference item);

	/// <summary>
	/// Returns the name of the web UI type with the passed ID; anything else comes back unchanged.
	/// </summary>
	string ConvertToWebUITypeName(string id);
}
