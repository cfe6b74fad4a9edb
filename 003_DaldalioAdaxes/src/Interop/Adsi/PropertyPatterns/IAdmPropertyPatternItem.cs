using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PropertyPatterns
{
	/// <summary>
	/// Represents member of PropertyPattern collection.
	/// </summary>
	[ComVisible( true ) ]
	[Guid( "28E70C51-2470-425a-A38B-80CA4CD804F6" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmPropertyPatternItem : IAdmTop
	{
		/// <summary>
		///  The name of the property.
		/// </summary>
		string PropertyName { get; set; }

		/// <summary>
		/// The default value of the property.
		/// </summary>
		object DefaultValue
		{
			// DefaultValue is a VARIANT because its type depends on the attribute named by
			// PropertyName, for example a string or an integer.
			[return: MarshalAs( UnmanagedType.Struct )]
			get;
			// The setter accepts any VARIANT, including a SAFEARRAY for multi-valued attributes;
			// the type is not checked at the interface level.
			[param: MarshalAs( UnmanagedType.Struct )]
			set;
		}

		/// <summary>
		/// The flag determining whether the default value is generated or not during creating.
		/// </summary>
		bool GenerateDefaultValueDuringCreating { get; set; }

		/// <summary>
		/// The flag determining whether the default value is generated or not during editing.
		/// </summary>
		bool GenerateDefaultValueDuringEditing { get; set; }

		/// <summary>
		/// The flag determining whether the attribute is required or not.
		/// </summary>
		bool IsPropertyRequired { get; set; }

		/// <summary>
		/// Hint.
		/// </summary>
		string Hint { get; set; }

		/// <summary>
		/// Gets or sets the mode of displaying the property hint: show attribute
		/// help, show custom help, show noting.
		/// </summary>
		/// <value>The mode of displaying the property hint.</value>
		ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode { get; set; }

		/// <summary>
		/// Gets or sets the custom help text displayed in hint.
		/// </summary>
		/// <value>The custom help text displayed in hint.</value>
		string CustomHelpText { get; set; }

		/// <summary>
		/// Gets associated constraints.
		/// </summary>
		/// <returns>List of constraints.</returns>
		IAdmPropertyPatternConstraints GetConstraints();

		/// <summary>
		/// Sets associated constraints.
		/// </summary>
		/// <param name="constraints">Constraints.</param>
		void SetConstraints(IAdmPropertyPatternConstraints constraints);
	}
}
