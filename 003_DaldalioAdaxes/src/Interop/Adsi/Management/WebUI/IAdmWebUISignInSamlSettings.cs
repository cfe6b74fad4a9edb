using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Settings of the SAML sign-in, stored as elements of the samlSettings root.
    /// </summary>
    [ComVisible(true)]
    [Guid("FC6D5B44-9442-5FC4-8FA1-218C8D5A0A89")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInSamlSettings
    {
        string EntityId { get; set; }

        string ProviderEntityId { get; set; }

        string ProviderSignInUrl { get; set; }

        string ProviderSignOutUrl { get; set; }

        string ProviderCertificate { get; set; }
    }
}
