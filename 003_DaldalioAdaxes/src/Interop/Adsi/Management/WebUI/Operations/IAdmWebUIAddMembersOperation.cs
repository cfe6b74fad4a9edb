/*
 * Extends IAdmWebUIOperation2 for adding members. It pairs a filter flag with member filter
 * settings and adds a flag for starting the search automatically. The add-to-group operation has
 * the same shape with group filter settings.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface add members operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("23D4E28A-DF1F-5500-8A9E-7426C5F06D01")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAddMembersOperation : IAdmWebUIOperation2
    {
        bool FilterEnabled { get; set; }

        IAdmWebUIMembersFilterSettings FilterSettings { get; set; }

        bool AutoStartSearchEnabled { get; set; }
    }
}
