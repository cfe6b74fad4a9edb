/*
 * Dual COM interface that extends the view customization with one settable array of key-string
 * items for predefined fields.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents the customization of view for form-based actions.
    /// </summary>
    [ComVisible(true)]
    [Guid("BC4488F2-524D-504B-93D5-0AB191614B5A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIFormCustomization : IAdmWebUIViewCustomization
    {
        /// <summary>
        /// Get and set pass the whole array at once, because the interface has no member for adding
        /// or removing a single item.
        /// </summary>
        IAdmWebUIKeyStringItem[] PredefinedFields { get; set; }
    }
}
