using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Gets information about used multifactor authentication applications.
    /// </summary>
    [Guid("58AB5AA4-32C6-4BE8-A3B3-B8902A968901")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMultifactorAuthenticationQueries
    {
        /// <summary>
        /// Gets information about all available TOTP applications that are allowed for multifactor authentication.
        /// </summary>
        /// <returns>Values of ADM_TOTPENROLLMENTAPPLICATION_ENUM enum.</returns>
        ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetTotpApplications();

        /// <summary>
        /// Pings the <see cref="IAdmMultifactorAuthenticationQueries"/> object.
        /// Used to check availability of the object.
        /// </summary>
        void PingIAdmMultifactorAuthenticationQueries();
    }

    /// <summary>
    /// Extends <see cref="IAdmMultifactorAuthenticationQueries"/> interface.
    /// </summary>
    [Guid("7BC4E826-D057-4F0E-AB0C-43EFD31AFE7F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMultifactorAuthenticationQueries2 : IAdmMultifactorAuthenticationQueries
    {
        /// <summary>
        /// Declared in a derived interface with its own GUID instead of in the base. A published
        /// dual COM interface must keep its method layout, and adding members to the base would
        /// break existing COM clients.
        /// </summary>
        bool IsMfaResetForM365Applicable();
    }
}
