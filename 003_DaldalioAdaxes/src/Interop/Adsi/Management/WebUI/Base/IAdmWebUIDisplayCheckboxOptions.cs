using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains visibility and availability settings for a checkbox in a dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("5FB06988-22B1-5F4A-A6C5-00B8BBDACBFE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDisplayCheckboxOptions
    {
        bool DefaultValue { get; set; }

        bool IsReadOnly { get; set; }

        bool IsHidden { get; set; }
    }
}
