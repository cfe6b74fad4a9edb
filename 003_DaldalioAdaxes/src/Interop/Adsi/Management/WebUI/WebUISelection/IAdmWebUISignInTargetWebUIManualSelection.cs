using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Settings of the manual choice of the target Web interface at sign-in: which Web interfaces
    /// the user may pick from, and the default one.
    /// </summary>
    [ComVisible(true)]
    [Guid("1A562694-7D60-5455-AC75-E056728758A3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInTargetWebUIManualSelection
    {
        ADM_WEBUI_AVAILABLEWEBUI_ENUM AvailabilityOption { get; set; }

        /// <summary>
        /// Identifiers of the Web interfaces offered when only specific ones are allowed.
        /// </summary>
        string[] AllowedOnly { get; set; }

        /// <summary>
        /// Identifiers of the Web interfaces not offered when specific ones are denied.
        /// </summary>
        string[] DeniedOnly { get; set; }

        bool DefaultWebUITypeEnabled { get; set; }

        string DefaultWebUIType { get; set; }

        bool RememberSelectedWebUITypeEnabled { get; set; }
    }
}
