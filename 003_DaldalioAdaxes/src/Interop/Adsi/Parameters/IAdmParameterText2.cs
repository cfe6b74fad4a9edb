using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// A second interface for Specifies Textbox parameter.
    /// </summary>
    [ComVisible(true),
    Guid("3646AC1B-08DC-483E-A87D-CCDAD0B6BBD1"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterText2 : IAdmParameterText
    {
        /// <summary>
        /// Gets or sets a value type of a Text parameter.
        /// </summary>
        /// <returns>
        /// Type of the text parameter (text, numeric, or password).
        /// </returns>
        ParameterTextValueType ValueType { get; set; }
    }

    /// <summary>
    /// The numeric values are fixed explicitly, so clients that store or pass them as integers keep
    /// working if members are reordered; new members need new numbers.
    /// </summary>
    [ComVisible(true)]
    public enum ParameterTextValueType
    {
        Text = 0,
        Numeric = 1,
        /// <summary>
        /// Password is a third value beside Numeric, so a text parameter can be password-typed
        /// without the Numeric flag.
        /// </summary>
        Password = 2
    }
}
