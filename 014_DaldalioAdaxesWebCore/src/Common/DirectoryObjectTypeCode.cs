namespace Daldalio.Adaxes.Web.Core.Common
{
    /// <summary>
    /// Represents the type code for <see cref="IDirectoryObject"/>.
    /// </summary>
    public enum DirectoryObjectTypeCode
    {
        /// <summary>
        /// Represents <see cref="DirectoryObject"/>.
        /// </summary>
        General = 0,

        /// <summary>
        /// Represents an contact object.
        /// </summary>
        Contact = 1,

        /// <summary>
        /// Represents an user object.
        /// </summary>
        User = 2,

        /// <summary>
        /// Represents an group object.
        /// </summary>
        Group = 3,

        /// <summary>
        /// Represents an computer object.
        /// </summary>
        Computer = 4,

        /// <summary>
        /// Represents an DNS domain object.
        /// </summary>
        DomainDns = 5,

        /// <summary>
        /// Represents an resource mailbox object.
        /// </summary>
        ResourceMailbox = 6,

        /// <summary>
        /// Represents an linked mailbox object.
        /// </summary>
        LinkedMailbox = 7,

        /// <summary>
        /// Represents an public folder mailbox object.
        /// </summary>
        PublicFolderMailbox = 8,

        /// <summary>
        /// Represents an system mailbox object.
        /// </summary>
        SystemMailbox = 9,

        /// <summary>
        /// Represents a managed service account.
        /// </summary>
        ManagedServiceAccount = 10,

        /// <summary>
        /// Represents an business unit.
        /// </summary>
        BusinessUnit = 100,

        /// <summary>
        /// Represents a security role.
        /// </summary>
        SecurityRole = 101,

        /// <summary>
        /// Represents a managed domain.
        /// </summary>
        ManagedDomain = 102,

        /// <summary>
        /// Represents a report.
        /// </summary>
        Report = 103,

        /// <summary>
        /// Represents a report overview.
        /// </summary>
        ReportOverview = 104,

        /// <summary>
        /// Represents an approval request.
        /// </summary>
        ApprovalRequest = 105,
    }
}
