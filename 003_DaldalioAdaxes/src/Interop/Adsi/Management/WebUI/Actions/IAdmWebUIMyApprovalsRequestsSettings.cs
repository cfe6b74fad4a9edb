/*
 * Declares a dual COM interface holding four read-write flags in two matching pairs, one pair for
 * approvals and one for requests, each a show flag and a hide-empty flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Which approval requests the user sees in My approvals.
    /// </summary>
    [ComVisible(true)]
    [Guid("285C7189-CD59-526D-9B32-F0D3E5E306BC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMyApprovalsRequestsSettings
    {
        bool MyApprovalsShowEnabled { get; set; }

        bool MyApprovalsHideEmptyEnabled { get; set; }

        bool MyRequestsShowEnabled { get; set; }

        bool MyRequestsHideEmptyEnabled { get; set; }
    }
}
