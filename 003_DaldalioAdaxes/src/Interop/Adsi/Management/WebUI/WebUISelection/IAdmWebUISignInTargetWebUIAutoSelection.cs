using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Settings of the automatic choice of the target Web interface at sign-in by rules.
    /// </summary>
    [ComVisible(true)]
    [Guid("3321E34D-DFC1-5C69-B725-E8B246E2C971")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInTargetWebUIAutoSelection
    {
        ADM_WEBUI_AUTOSELECTIONTYPE_ENUM AutoSelectionType { get; set; }

        /// <summary>
        /// Rules checked in order; the first one that matches gives the Web interface.
        /// </summary>
        IAdmWebUISignInTargetWebUISelectionRulesCollection Rules { get; }

        ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM WhenAutoSelectionFails { get; set; }

        string AutoSelectionErrorMessage { get; set; }
    }
}
