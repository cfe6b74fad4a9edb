/*
 * Exposes to COM how the membership type choice is presented: whether it shows, whether it can be
 * edited, and which ADM_GROUPMEMBERSHIPTYPE_ENUM value it starts with.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Visibility, editability and default for the membership type choice.
    /// </summary>
    [ComVisible(true)]
    [Guid("C253D281-8323-5564-91C3-2F2E8457F945")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMembershipTypeSettings
    {
        bool IsVisible { get; set; }

        bool IsReadOnly { get; set; }

        /// <summary>
        /// Typed by the persistent-objects enum, which is why that namespace is imported above.
        /// </summary>
        ADM_GROUPMEMBERSHIPTYPE_ENUM DefaultValue { get; set; }
    }
}
