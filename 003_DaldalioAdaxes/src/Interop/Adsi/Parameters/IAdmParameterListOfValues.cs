using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies List parameter that returns a variant of BSTR (implemented in C# through string variable).
    /// </summary>
    [ComVisible(true),
    Guid("833D044C-77DA-4937-A7A0-1718A91F7552"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterListOfValues : IAdmParameter
    {
        /// <summary>
        /// Gets or sets predefined parameter values displayed in the dialog box where you can choose a value.
        /// </summary>
        IAdmParameterPredefinedValue[] Values { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether you can specify a custom value that is not among the predefined values.
        /// </summary>
        /// <returns>
        /// true if a custom value is permitted; otherwise, false.
        /// </returns>
        bool AllowCustomValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether you can specify an empty string as a parameter value.
        /// </summary>
        /// <returns>
        /// true if an empty string is permitted; otherwise, false.
        /// </returns>
        bool AllowEmptyValue { get; set; }

        /// <summary>
        /// Allows you to dynamically create values for the list parameter.
        /// </summary>
        IAdmParameterPredefinedValue CreateValue();

        /// <summary>
        /// Returns the predefined value with the given value string.
        /// </summary>
        /// <param name="valueArg">Value to search for predefined value.</param>
        /// <returns>Predefined value with the specified value.</returns>
        IAdmParameterPredefinedValue GetPredefinedValue(string valueArg);
    }
}
