using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents collection of property pattern constraints.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "6418A477-703C-47fe-820A-A5281F16BA88" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternConstraints :
		System.Collections.IEnumerable
	{
		/// <summary>
		/// Gets number of elements in collection.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Adds specified constraint to collection.
		/// </summary>
		/// <param name="admConstraint">Constraint to add.</param>
		void Add(
			[In] IAdmPropertyPatternConstraint admConstraint );

		/// <summary>
		/// Removes all constraints from collection.
		/// </summary>
		void Clear();

		/// <summary>
		/// Creates new instance of constraint.
		/// </summary>
		/// <param name="typeArg">Type of constarint which must be created.</param>
		/// <returns>Instance of constraint.</returns>
		IAdmPropertyPatternConstraint Create(
			[In] ADM_PROPERTYCONSTRAINTTYPE_ENUM typeArg );

		/// <summary>
		///   Gets constraint by category.
		/// </summary>
		/// <param name="category">One of the ADM_PROPERTYCONSTRAINTCATEGORY values.</param>
		/// <returns>An IAdmPropertyPatternConstraint object. If the object with the requested category is not available, null is returned.</returns>
		IAdmPropertyPatternConstraint GetConstraint(
			[In] ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category );

		/// <summary>
		///   Removes a constraint from the collection by category.
		/// </summary>
		/// <param name="category">One of the ADM_PROPERTYCONSTRAINTCATEGORY values.</param>
		void Remove(
			[In] ADM_PROPERTYCONSTRAINTCATEGORY_ENUM category );
	}
}
