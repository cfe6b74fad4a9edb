/*
 * Extends the approvals and requests settings with three more request flags under a new GUID, so a
 * client holding only the base interface must query for this one to reach them.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIMyApprovalsRequestsSettings"/> with further request kinds.
    /// </summary>
    [ComVisible(true)]
    [Guid("000ADCAE-3558-5F57-8219-B055E30425FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMyApprovalsRequestsSettings2 : IAdmWebUIMyApprovalsRequestsSettings
    {
        bool MyRequestsShowOnTopEnabled { get; set; }

        bool MyRequestsEnsureVisibleEnabled { get; set; }

        bool MyRequestsDoNotDisplayOnSlidingPaneEnabled { get; set; }
    }
}
