using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences;

/// <summary>
/// Represents the factory of ResolveValueReferenceContext type of objects
/// </summary>
internal interface IResolveValueReferenceContextFactory {
	/// <summary>
	/// Determines whether this instance already has enough data to be able to
	/// create a context for resolving value references
	/// </summary>
	/// <returns>true if value references can be resolved; otherwise, false</returns>
	bool CanResolveValueReferences();

	/// <summary>
	/// Creates a new instance of ResolveValueReferenceContext using the data in this instance
	/// </summary>
	/// <returns>the instance of ResolveValueReferenceContext containing all the data needed
	/// to resolve value references in this instance</returns>
	ResolveValueReferenceContext CreateContext();
}
