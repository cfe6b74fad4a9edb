using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// A section that shows and edits the membership type of a group (assigned or rule-based) and its update schedule.
    /// </summary>
    [ComVisible(true)]
    [Guid("5B1D766C-2D44-5104-85AC-5BB62F2AF1CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMembershipTypeSection : IAdmWebUIDirectoryObjectViewSection
    {
        bool IsEditable { get; set; }

        IAdmWebUIMembershipTypeSettings MembershipTypeSettings { get; set; }

        IAdmWebUIUpdateScheduleSettings UpdateScheduleSettings { get; set; }
    }
}
