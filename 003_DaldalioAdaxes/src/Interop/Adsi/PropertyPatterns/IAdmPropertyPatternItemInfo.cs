using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents information for item which is associated with property pattern. 
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "DCD3AF4B-B89E-48F6-B6CA-C4E54D2BB8B1" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternItemInfo
	{
		/// <summary>
		/// The name of the property.
		/// </summary>
		string PropertyName { get; }

		/// <summary>
		/// The default value of the property.
		/// </summary>
		object DefaultValue
		{
			// The info view mirrors IAdmPropertyPatternItem.DefaultValue but exposes no setter, so
			// merged or effective results cannot be edited through it.
			[return: MarshalAs( UnmanagedType.Struct )]
			get;
		}

		/// <summary>
		/// The flag determining whether the default value is generated or not during creating.
		/// </summary>
		bool GenerateDefaultValueDuringCreating { get; }

		/// <summary>
		/// The flag determining whether the default value is generated or not during editing.
		/// </summary>
		bool GenerateDefaultValueDuringEditing { get; }

		/// <summary>
		/// The flag determining whether the attribute is required or not.
		/// </summary>
		bool IsPropertyRequired { get; }

		/// <summary>
		/// Hint.
		/// </summary>
		string Hint { get; }

		/// <summary>
		/// Gets the mode of displaying the property hint: show attribute
		/// help, show custom help, show noting.
		/// </summary>
		/// <value>The mode of displaying the property hint.</value>
		ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode { get; }

		/// <summary>
		/// Gets the custom help text displayed in hint.
		/// </summary>
		/// <value>The custom help text displayed in hint.</value>
		string CustomHelpText { get; }

		/// <summary>
		/// Gets associated constraints.
		/// </summary>
		/// <returns>List of constraints.</returns>
		IAdmPropertyPatternConstraintInfo[] GetConstraints();
	}
}
