/*
 * Holds one mailbox folder permission entry: the user, that user's access rights and the sharing
 * flags, each a PowerShell property with its own converter. An entry is either loaded from cmdlet
 * output or built in code and marked unmodified. IsDefaultUser and IsAnonymousUser compare User
 * with the two reserved user names.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class MailboxFolderPermissionPropertySet : PSPropertySet
{
    /// <summary>
    /// Built once and shared by all instances, like the sharing-flags converter below.
    /// </summary>
    static readonly EnumPSPropertyConverter accessRightsConverter = new(
        typeof(MailboxFolderAccessRight),
        1000
    );

    static readonly EnumPSPropertyConverter sharingPermissionFlagsConverter = new(
        typeof(MailboxFolderSharingPermissionFlags),
        int.MinValue
    );

    public const string UserName = "User";
    public const string AccessRightsName = "AccessRights";
    public const string SharingPermissionFlagsName = "SharingPermissionFlags";

    public const string DefaultUserName = "Default";
    public const string AnonymousUserName = "Anonymous";

    public MailboxFolderPermissionPropertySet()
    {
        // User goes through the folder user-id converter rather than plain string handling.
        Properties.Add(
            UserName,
            new PSProperty(UserName, MailboxFolderUserIdPropertyConverter.Instance)
        );

        Properties.Add(
            AccessRightsName,
            new PSProperty(AccessRightsName, accessRightsConverter)
        );

        Properties.Add(
            SharingPermissionFlagsName,
            new PSProperty(SharingPermissionFlagsName, sharingPermissionFlagsConverter)
        );
    }

    internal MailboxFolderPermissionPropertySet(string user, MailboxFolderAccessRight accessRights, MailboxFolderSharingPermissionFlags sharingPermissionFlags)
        : this()
    {
        // The setters go through the Properties entries that this() has just registered.
        User = user;
        AccessRights = accessRights;
        SharingPermissionFlags = sharingPermissionFlags;

        // Marking runs after the assignments, so these values count as the starting state rather
        // than as edits.
        MarkAllPropertiesAsUnmodified();
    }

    #region Properties

    /// <summary>
    /// Gets or sets security principal identification.
    /// </summary>
    public string User
    {
        get { return Properties[UserName].GetValueAs<string>(); }
        set { Properties[UserName].Value = value; }
    }

    /// <summary>
    /// Gets or sets the permissions for the access control entry (ACE).
    /// </summary>
    public MailboxFolderAccessRight AccessRights
    {
        get { return Properties[AccessRightsName].GetValueAs<MailboxFolderAccessRight>(); }
        set { Properties[AccessRightsName].Value = value; }
    }

    /// <summary>
    /// Gets or sets the sharing permissions for the access control entry (ACE).
    /// </summary>
    public MailboxFolderSharingPermissionFlags SharingPermissionFlags
    {
        get { return Properties[SharingPermissionFlagsName].GetValueAs<MailboxFolderSharingPermissionFlags>(); }
        set { Properties[SharingPermissionFlagsName].Value = value; }
    }

    #endregion Properties

    public bool IsDefaultUser
    {
        get
        {
            // Case-insensitive ordinal match, so "default" and "DEFAULT" both match, while a null
            // User gives false.
            return StringComparer.OrdinalIgnoreCase.Equals(
                DefaultUserName,
                User
            );
        }
    }

    public bool IsAnonymousUser
    {
        get
        {
            // Same rule as IsDefaultUser, but against "Anonymous".
            return StringComparer.OrdinalIgnoreCase.Equals(
                AnonymousUserName,
                User
            );
        }
    }
}
