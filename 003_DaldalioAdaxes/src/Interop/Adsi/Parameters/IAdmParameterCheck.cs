using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Parameters
{
    /// <summary>
    /// Specifies Check Box parameter that can be mapped on boolean Adaxes functions, e.g. <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.GetAccountEnabled"/> and <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmDirectoryObject.SetAccountEnabled"/> for AccountEnabled parameter.
    /// </summary>
    [ComVisible(true),
    Guid("37C59808-52F0-4C69-96FE-1EFB89E9C815"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmParameterCheck : IAdmParameter
    {
        /// <summary>
        /// Gets or sets a value that controls a store value of the first check state.
        /// </summary>
        /// <returns>The value of the ValueWhenChecked string.</returns>
        string ValueWhenChecked { get; set; }
        
        /// <summary>
        /// Gets or sets a value that controls a store value of the second check state.
        /// </summary>
        /// <returns>The value of the ValueWhenUnchecked string.</returns>
        string ValueWhenUnchecked { get; set; }
        
        /// <summary>
        /// Gets or sets a value that controls a store value of the third check state.
        /// </summary>
        /// <returns>The value of the ValueWhenUndetermined string.</returns>
        string ValueWhenUndetermined { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether three check states will be enabled.
        /// </summary>
        /// <returns>
        /// true is three check states are enabled; otherwise, false.
        /// </returns>
        bool ThreeStateCheck { get; set; }

        /// <summary>
        /// Returns the default state of the current parameter.
        /// </summary>
        /// <returns>Value indicating whether the default state of the parameter is checked (ADM_CHECKSTATE_CHECKED), unchecked (ADM_CHECKSTATE_UNCHECKED), or undetermined (ADM_CHECKSTATE_UNDETERMINED).</returns>
        int DefaultState { get; }

        /// <summary>
        /// Returns the state of the parameter given that it has value specified.
        /// </summary>
        /// <param name="valueArg">The value of a parameter.</param>
        /// <returns>Value indicating whether the parameter with the specified value is checked (ADM_CHECKSTATE_CHECKED), unchecked (ADM_CHECKSTATE_UNCHECKED), or undetermined (ADM_CHECKSTATE_UNDETERMINED).</returns>
        int GetStateByValue(object valueArg);
    }
}
