using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents property pattern constraint basic interface.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "E2A40091-3477-4d13-A629-8512565AB731" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternConstraint
	{
		#region Public properties

		/// <summary>
		/// Gets description of property pattern constraint.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets property pattern constraint description.
		/// (old name: GetXMLPropertyDescription).
		/// </summary>
		string DescriptionXml { get; }

		/// <summary>
		/// Gets type of property pattern constraint.
		/// </summary>
		ADM_PROPERTYCONSTRAINTTYPE_ENUM Type { get; }

		/// <summary>
		/// Gets category of property pattern constraint.
		/// </summary>
		ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category { get; }

		#endregion

		#region Public methods

		/// <summary>
		/// Check that property meets constraint requirement.
		/// </summary>
		/// <param name="propertyEntry">Property entry info.</param>
		/// <param name="targetObjectArg">Target object.</param>
		/// <param name="errorMessageArg">Error message.</param>
		/// <returns>If true constraint requirement meets else false.</returns>
		bool Check(
			[In] IADsPropertyEntry propertyEntry,
			[In] IAdmTop targetObjectArg,
			out string errorMessageArg );

		#endregion // Public methods
	}
}
