using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
	/// <summary>
	/// Indicates how the list of available properties in the IAdmParameterPropertyName's dialog box is formed.
	/// </summary>
	[ComVisible(true)]
	public enum ADM_AVAILABLEPROPERTIES_ENUM
	{
		/// <summary>
		/// All properties that exist in the schema.
		/// </summary>
		ADM_AVAILABLEPROPERTIES_ALL,
			
		/// <summary>
		/// Only properties of specific object types (IAdmParameterPropertyName.ObjectTypeGuids).
		/// </summary>
		ADM_AVAILABLEPROPERTIES_SPECIFICTYPES,
			
		/// <summary>
		/// Only the specified properties (IAdmParameterPropertyName.SpecificProperties).
		/// </summary>
		ADM_AVAILABLEPROPERTIES_SPECIFICPROPERTIES
	}
}
