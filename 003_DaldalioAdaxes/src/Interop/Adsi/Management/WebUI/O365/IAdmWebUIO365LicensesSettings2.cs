/*
 * Extends the license settings with service modification flags, a license count switch and an
 * array of per-SKU customisations.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIO365LicensesSettings"/> with further members.
    /// </summary>
    [ComVisible(true)]
    [Guid("DDF26294-DED8-5FBD-97CF-E0F247CC2AA0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365LicensesSettings2 : IAdmWebUIO365LicensesSettings
    {
        /// <summary>
        /// Getter-only, so callers can read whether modification is supported but cannot change it.
        /// ServicesModificationAllowed, beside it, is settable.
        /// </summary>
        bool ServicesModificationSupported { get; }

        bool ServicesModificationAllowed { get; set; }

        bool DisplayLicenseCount { get; set; }

        IAdmWebUIO365SkuSettings[] CustomizedSkus { get; set; }
    }
}
