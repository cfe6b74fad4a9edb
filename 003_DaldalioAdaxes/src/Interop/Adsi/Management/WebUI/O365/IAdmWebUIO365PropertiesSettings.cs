/*
 * Chooses which Microsoft 365 fields are shown. It holds a flag for specific fields only and
 * switches for tenant, location and sign-in status. The license settings are getter-only and are
 * edited in place.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Web interface o 365 properties settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("7CF5A8F5-76B6-553F-8B18-53C4C19940BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365PropertiesSettings
    {
        bool DisplayOnlySpecificFields { get; set; }

        bool TenantEnabled { get; set; }

        bool LocationEnabled { get; set; }

        bool SignInStatusEnabled { get; set; }

        IAdmWebUIO365LicensesSettings Licenses { get; }
    }
}
