/*
 * A property pattern constraint that knows its parent collection, supplied through Init.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.PropertyPatterns;

public interface IConstraint : IAdmPropertyPatternConstraint
{
	IConstraintCollection ParentCollection { get; }

	void Init(IConstraintCollection parentCollectionArg);
}
