namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles
{
#pragma warning disable SA1201
    /// <summary>
    /// Security role access rights.
    /// </summary>
    public enum SecurityRoleRight
    {
        /// <summary>
        /// Read all properties.
        /// </summary>
        ReadAll = 0,

        /// <summary>
        /// Write all properties.
        /// </summary>
        WriteAll = 1,

        /// <summary>
        /// Full control.
        /// </summary>
        FullControl = 2,

        /// <summary>
        /// Create child objects.
        /// </summary>
        CreateChild = 3,

        /// <summary>
        /// Delete child objects.
        /// </summary>
        DeleteChild = 4,

        /// <summary>
        /// List contents.
        /// </summary>
        ListChildren = 5,

        /// <summary>
        /// Read a property.
        /// </summary>
        ReadProperty = 6,

        /// <summary>
        /// Write a property.
        /// </summary>
        WriteProperty = 7,

        /// <summary>
        /// Delete subtree.
        /// </summary>
        DeleteTree = 8,

        /// <summary>
        /// List object.
        /// </summary>
        ListObject = 9,

        /// <summary>
        /// Extended operations.
        /// </summary>
        ExtendedRight = 10,

        /// <summary>
        /// Move to.
        /// </summary>
        MoveTo = 11,

        /// <summary>
        /// Move.
        /// </summary>
        Move = 12,

        /// <summary>
        /// Restore to.
        /// </summary>
        RestoreTo = 13,

        /// <summary>
        /// Delete.
        /// </summary>
        Delete = 14,

        /// <summary>
        /// Read permissions.
        /// </summary>
        ReadControl = 15,

        /// <summary>
        /// Change permissions.
        /// </summary>
        WriteDacl = 16,

        /// <summary>
        /// Take ownership.
        /// </summary>
        WriteOwner = 17,

        /// <summary>
        /// Access system items.
        /// </summary>
        WriteSacl = 18,
    }
#pragma warning restore SA1201
}
