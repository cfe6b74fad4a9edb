using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// This covers a single predefined value that can be assigned to a value of the IAdmParameterListOfValues parameter type.
    /// </summary>
    [ComVisible(true),
    Guid("8D455A45-FF51-4286-8335-404B44A5DEE8"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterPredefinedValue
    {
        /// <summary>
        /// Gets or sets value identifier.
        /// </summary>
        string ID { get; set; }
        
        /// <summary>
        /// Gets or sets the display name of a predefined value.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets the raw display name of a predefined value.
        /// </summary>
        /// <returns>The raw display name of a predefined value as a string. The property will not contain any variable substitutions.</returns>
        string RawDisplayName { get; }

        /// <summary>
        /// Gets or sets a value of a parameter.
        /// </summary>
        string Value { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this predefined value is a default one for the parameter.
        /// </summary>
        bool IsDefault { get; set; }
    }
}
