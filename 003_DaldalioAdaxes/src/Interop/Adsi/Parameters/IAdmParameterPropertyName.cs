using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies Select Property Name parameter.
    /// </summary>
    [ComVisible(true),
    Guid("8B98B887-C722-48DA-9233-5AD462FD3874"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterPropertyName : IAdmParameter
    {
        /// <summary>
        /// Gets or sets characteristics of a dialog box that appears when you choose the Select property to set an attribute.
        /// </summary>
        ADM_AVAILABLEPROPERTIES_ENUM AvailableProperties { get; set; }
        
        /// <summary>
        /// Gets or sets an array of GUIDs of special directory object classes.
        /// </summary>
        /// <returns>An array of strings containing a list of GUIDs of special directory object classes to which a property belongs.</returns>
        string[] ObjectTypeGuids { get; set; }
        
        /// <summary>
        /// Gets or sets an array of LDAP display names of specific properties.
        /// </summary>
        string[] SpecificProperties { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether a property can be empty.
        /// </summary>
        /// <returns>
        /// true if an empty string is permitted; otherwise, false.
        /// </returns>
        bool AllowEmptyValue { get; set; }
    }
}
