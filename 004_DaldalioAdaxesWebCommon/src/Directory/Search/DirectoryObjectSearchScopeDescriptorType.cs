using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{

    /// <summary>
    /// Enumerate scope descriptor types to be used with ADM_DirectoryObjectListObject.
    /// These values are mostly duplicate ADM_DIRECTORYOBJECTSCOPEDESCRIPTORTYPE_ENUM
    /// except that types which are appropriate only for total-control UIs are omitted.
    /// </summary>
    public enum DirectoryObjectSearchScopeDescriptorType
    {
        /// <summary>
        /// Numeric values are explicit and must stay fixed. They are stored, or mapped to the
        /// interop enumeration, by number.
        /// </summary>
        Generic = 0,
        Containers = 1,
        EditExchangeProperty = 2,
        GroupTypes = 3,
        PossibleParentGroups = 4,
        DirectParentGroups = 5,
        GroupMemberTypes = 6,
        PossibleGroupMembers = 7,
        LockedOutAccounts = 8,
        DirectoryAccounts = 9,
        ExchangeRecipients = 10,
        TotpEnrolledAccounts = 11
    }
}
