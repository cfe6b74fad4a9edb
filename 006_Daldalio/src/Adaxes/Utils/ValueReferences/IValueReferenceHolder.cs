using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences;

/// <summary>
/// Represents an object that may contain value references
/// </summary>
internal interface IValueReferenceHolder {
	/// <summary>
	/// Resolves the value references contained in <paramref name="targetObject"/>
	/// </summary>
	void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings);
}
