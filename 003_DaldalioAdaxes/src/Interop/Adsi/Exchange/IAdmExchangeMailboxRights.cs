using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Mailbox owner and permissions. Permissions can be replaced as a full set or changed through
    /// a list of add or remove modifications.
    /// </summary>
    [ComVisible(true)]
    [Guid("9A0B1A06-025B-4001-978C-87D5314CF4CC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxRights
    {
        IAdmObjectReference Owner { get; set; }


        /// <summary>
        /// Whether changing Owner is allowed.
        /// </summary>
        bool OwnerModificationEnabled { get; set; }


        /// <summary>
        /// Whether changing permissions or modifications is allowed.
        /// </summary>
        bool PermissionsModificationEnabled { get; set; }

        void AddPermission(IAdmExchangeMailboxPermission permissionArg);


        /// <summary>
        /// Queues a change instead of replacing the permission list; see
        /// IAdmExchangeMailboxRightsModification.
        /// </summary>
        void AddModification(IAdmExchangeMailboxRightsModification modificationArg);


        IAdmExchangeMailboxPermission[] GetPermissions();


        IAdmExchangeMailboxRightsModification[] GetModifications();


        void RemovePermission(IAdmExchangeMailboxPermission permissionArg);


        void RemoveModification(IAdmExchangeMailboxRightsModification modificationArg);


        /// <summary>
        /// Replaces the whole permission list, unlike AddPermission or RemovePermission, which
        /// change one entry.
        /// </summary>
        void SetPermissions(IAdmExchangeMailboxPermission[] permissionsArg);


        void SetModifications(IAdmExchangeMailboxRightsModification[] modificationsArg);


        /// <summary>
        /// Returns trustees that hold the given rights.
        /// </summary>
        IAdmObjectReference[] GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg);
        

        void SetTrusteesGrantedRights(IAdmObjectReference[] trusteesArg, ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg);
    }


    /// <summary>
    /// New members go in this derived interface with its own GUID, so clients built against
    /// IAdmExchangeMailboxRights keep working.
    /// </summary>
    [ComVisible(true)]
    [Guid("9FE050F2-2DCD-47C0-B1DF-F1CCB4783C88")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxRights2
        : IAdmExchangeMailboxRights
    {
        /// <summary>
        /// Gets the specified trustee's Automapping state.
        /// </summary>
        /// <param name="trusteeArg">Trustee to get automapping state for.</param>
        /// <returns>Automapping state.</returns>
        ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM GetAutoMappingFor(IAdmObjectReference trusteeArg);
        

        /// <summary>
        /// Switches trustee's Automapping on/off.
        /// </summary>
        /// <param name="trusteeArg">Trustee to switch Automapping state for.</param>
        /// <param name="valueArg">True to switch Automapping on, otherwise false.</param>
        void SetAutoMappingFor(IAdmObjectReference trusteeArg, bool valueArg);


        /// <summary>
        /// Gets the specified trustees Automapping states.
        /// </summary>
        /// <param name="trusteesArg">Trustees to get automapping state for.</param>
        /// <returns>Automapping states.</returns>
        ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM[] GetAutoMappingsFor(IAdmObjectReference[] trusteesArg);


        /// <summary>
        /// Returns trustees granted rights.
        /// </summary>
        /// <param name="rightsArg">Rights to get trustees for.</param>
        /// <param name="includeInheritedPermissions">True if inherited permissions are to be used,
        /// otherwise false.</param>
        /// <returns>Trustees granted the specified rights.</returns>
        IAdmObjectReference[] GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg,
            bool includeInheritedPermissions);


        /// <summary>
        /// Sets trustees granted rights.
        /// </summary>
        /// <param name="trusteesArg">Trustees to set rights for.</param>
        /// <param name="rightsArg">Rights to be set.</param>
        /// <param name="includeInheritedPermissions">True if inherited permissions are to be used,
        /// otherwise false.</param>
        void SetTrusteesGrantedRights(IAdmObjectReference[] trusteesArg,
            ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg,
            bool includeInheritedPermissions);
    }
}
