/*
 * Read-only company details of a tenant for COM callers; every member is a getter, and both
 * notification email lists arrive as string arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("B9AD2299-75C8-42BC-B9CC-E87EBD393005"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365TenantCompanyInfo
    {
        string City { get; }
        string Country { get; }
        string CountryLetterCode { get; }
        bool DirectorySynchronizationEnabled { get; }
        /// <summary>
        /// A DateTime crosses COM as an OLE DATE value.
        /// </summary>
        DateTime LastDirSyncTime { get; }
        string[] MarketingNotificationEmails { get; }
        string OrganizationName { get; }
        string PostalCode { get; }
        string PreferredLanguage { get; }
        string State { get; }
        string Street { get; }
        string[] TechnicalNotificationEmails { get; }
        string TelephoneNumber { get; }

    }
}
