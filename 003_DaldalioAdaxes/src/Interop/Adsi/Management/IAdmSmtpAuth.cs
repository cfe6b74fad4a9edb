/*
 * Describes SMTP authentication: AuthType names the scheme, the credential goes in and out through
 * the paired security-sensitive methods, and GetForClient returns the form handed to clients.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Represents the authentication options for connecting to an SMTP server
    /// </summary>
    [ComVisible(true)]
    [Guid("52C2D122-232D-57F9-B1D9-FAAA68A56BE8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSmtpAuth
    {
        SmtpAuthType AuthType { get; }

        System.Net.NetworkCredential GetSecuritySensitiveData();

        void SetSecuritySensitiveData(System.Net.NetworkCredential credential);

        bool HasChanges(IAdmSmtpAuth newValue);

        IAdmSmtpAuth GetForClient();
    }
}
