using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	///   Represents property pattern.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "22931338-7E84-4b3f-BFC9-285C55C3BF98" ) ]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPattern : IAdmTop
	{
		/// <summary>
		///   Gets name of property pattern.
		/// </summary>
		string PatternName { get; }

		/// <summary>
		///   Gets or sets description of property pattern.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		///   Gets or sets value indicating whether this property pattern is disabled or not.
		/// </summary>
		/// <value>
		///   <see langword="true"/> if this property pattern is disabled; otherwise, <see langword="false"/>.
		/// </value>
		bool Disabled { get; set; }

		/// <summary>
		///   Gets or sets the object type to which this pattern is applied.
		/// </summary>
		/// <value>Object type to which this pattern is applied.</value>
		string ObjectType { get; set; }

		/// <summary>
		///   Gets or sets the additional object type to which this pattern is applied.
		/// </summary>
		/// <value>Additional object type to which this pattern is applied.</value>
		string AdditionalObjectType { get; set; }

		/// <summary>
		///   Gets the activity scope.
		/// </summary>
		/// <value>The activity scope.</value>
		IAdmCollection ActivityScopeItems { get; }

		/// <summary>
		///   Gets the items.
		/// </summary>
		/// <value>The items.</value>
		IAdmCollection Items { get; }

		/// <summary>
		/// Finds objects affected by current attribute pattern.
		/// </summary>
		/// <returns>Array of IADs objects.</returns>
		[return: MarshalAs( UnmanagedType.IUnknown )]
		object FindAffectedObjects();
	}
}
