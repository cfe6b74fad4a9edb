using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies Textbox parameter that can be mapped on ordinary Adaxes functions, e.g. <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.GetObjectDN"/> and <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.SetObjectDN"/> for ObjectDN parameter.
    /// </summary>
    [ComVisible(true),
    Guid("C6BA7C5B-9BFB-4D83-BC0D-C3C6E85F76F0"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterText : IAdmParameter
    {
        /// <summary>
        /// Gets or sets a value indicating whether a string value is numeric.
        /// </summary>
        /// <returns>
        /// true if a string value is numeric; otherwise, false.
        /// </returns>
        bool Numeric { get; set; }
        
        /// <summary>
        /// Gets or sets a minimum value of a Numeric value.
        /// </summary>
        /// <returns>Zero in case there are no minimum value for a numeric value, otherwise – the minimum allowed value.</returns>
        int MinNumericValue { get; set; }

        /// <summary>
        /// Gets or sets a maximum value of a Numeric value.
        /// </summary>
        /// <returns>Zero in case there are no maximum value for a numeric value, otherwise – the maximum allowed value.</returns>
        int MaxNumericValue { get; set; }

        /// <summary>
        /// Gets or sets a maximum length of a string parameter.
        /// </summary>
        /// <returns>Zero in case there are no maximum limit, otherwise – after the maximum limit is reached, typing or pasting of text does not occur.</returns>
        int LimitText { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether a string can be empty.
        /// </summary>
        bool AllowEmptyValue { get; set; }
    }
}
