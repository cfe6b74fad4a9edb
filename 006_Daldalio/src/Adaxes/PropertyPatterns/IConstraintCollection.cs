/*
 * Enumerable constraints of one property pattern item; Init supplies the parent item, as
 * IConstraint gets its collection.
 */
using System.Collections;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.PropertyPatterns;

public interface IConstraintCollection : IAdmPropertyPatternConstraints, IEnumerable
{
	IAdmPropertyPatternItem ParentItem { get; }

	void Init(IAdmPropertyPatternItem parentItemArg);
}
