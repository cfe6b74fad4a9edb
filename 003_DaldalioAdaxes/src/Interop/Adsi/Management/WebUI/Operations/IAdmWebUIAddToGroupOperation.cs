/*
 * Extends IAdmWebUIOperation2 for the add-to-group operation. It pairs a filter flag with group
 * filter settings and adds a flag for starting the search automatically. It differs from the
 * add-members operation only in its filter type.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface add to group operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("AD12C20B-F027-5E44-923C-7691E8111DE5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAddToGroupOperation : IAdmWebUIOperation2
    {
        bool FilterEnabled { get; set; }

        IAdmWebUIGroupFilterSettings FilterSettings { get; set; }

        bool AutoStartSearchEnabled { get; set; }
    }
}
