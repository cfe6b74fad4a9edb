/*
 * Dual COM interface for one registered Microsoft 365 tenant on IAdmTop and IADs, covering its
 * identity, cloud, SKUs, company details, and password and mailbox settings. Credentials are
 * created with CreateCredential, applied with SetCredentials and read back with GetCredential.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("6686A31B-35D6-4986-BC1A-8136A68F5DB9"),
    ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365Tenant : Interop.Adsi.IAdmTop, Interop.Adsi.IADs
    {
        Guid TenantId { get; }
        ADM_M365NATIONALCLOUD_ENUM NationalCloud { get; }
        Interop.Adsi.IAdmCollection AssociatedScopeItems { get; }
        IAdmM365TenantCompanyInfo CompanyInfo { get; }
        int Priority { get; set; }
        bool SynchronizePasswords { get; set; }
        bool DisplayTemporaryPasswords { get; set; }
        bool EmailTemporaryPasswords { get; set; }
        string TemporaryPasswordsRecipients { get; set; }
        IAdmM365Sku[] Skus { get; }
        string TenantName { get; set; }
        string UserName { get; }
        /// <summary>
        /// Typed as object, so the value crosses COM as a VARIANT; the same holds for
        /// DisableRemoteMailboxes and PreCreateSyncedObjectEnabled.
        /// </summary>
        object EnableRemoteMailboxes { get; set; }
        string RemoteMailboxesRemoteRoutingAddress { get; set; }
        object DisableRemoteMailboxes { get; set; }
        string SourceAnchor { get; set; }
        object PreCreateSyncedObjectEnabled { get; set; }

        /// <summary>
        /// The result is marshaled as a bare IUnknown pointer, so callers must cast it to the
        /// interface they need.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object FindAssociatedObjects();
        void ReloadData();

        void SetCredentials(IAdmM365TenantCredential newCredentialArg, bool checkOnlyArg);
        IAdmM365TenantCredential GetCredential();
        IAdmM365TenantCredential CreateCredential(ADM_M365TENANT_CREDTYPE_ENUM credentialTypeArg);
    }
}
