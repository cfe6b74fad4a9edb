/*
 * Item filters that each decide whether one list item passes, and, through IsMoreSpecificFilter,
 * whether a filter counts as narrower than another. Every concrete filter here rejects items that
 * are not directory objects. It then tests the object type, a deleted object's last known parent,
 * or user account and password state. Equals and GetHashCode give value equality, which
 * ListViewFilterParams relies on when comparing and hashing filter sets.
 */
using System;
using System.Buffers;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter;

public abstract class ListViewItemFilter
{
    public abstract ListViewItemFilterType FilterType { get; }

    public abstract bool DoesItemMeet(ListItem item);

    /// <summary>
    /// first is more specific or equal to the second
    /// </summary>
    public abstract bool IsMoreSpecificFilter(ListViewItemFilter other);
}


/// <summary>
/// Filter qualifies directory objects, which exactly match a specified object type.
/// You should specify both users and inetOrgPersons if you need to restrict inetOrgPersons.
/// </summary>
public class ObjectTypeListViewItemFilter : ListViewItemFilter
{
    private readonly string objectType;

    public ObjectTypeListViewItemFilter(string objectType)
    {
        // Null or empty types are rejected here, so the field is set whenever construction
        // succeeds.
        Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        this.objectType = objectType;
    }

    public override ListViewItemFilterType FilterType => ListViewItemFilterType.ObjectType;



    public override bool DoesItemMeet(ListItem item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        if (item.EntityType != ListItemEntityType.DirectoryObject)
            return false;

        // The direct cast throws InvalidCastException if a directory object entity is not a
        // DirectoryObjectDto. The type comparison ignores case, so "User" matches "user".
        var obj = (DirectoryObjectDto)item.Entity;
        return StringComparer.OrdinalIgnoreCase.Equals(objectType, obj.ObjectType);
    }

    /// <summary>
    /// Only another object type filter for the same type, compared without case, counts. Any other
    /// filter kind, or null, returns false.
    /// </summary>
    public override bool IsMoreSpecificFilter(ListViewItemFilter other)
    {
        var otherTypeFilter = other as ObjectTypeListViewItemFilter;
        if (otherTypeFilter == null)
            return false;

        return StringComparer.OrdinalIgnoreCase.Equals(objectType, otherTypeFilter.objectType);
    }

    protected bool Equals(ObjectTypeListViewItemFilter other)
    {
        return string.Equals(objectType, other.objectType, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) { return false; }
        if (ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != GetType()) { return false; }
        return Equals((ObjectTypeListViewItemFilter)obj);
    }

    /// <summary>
    /// The hash uses the same case-insensitive comparer as Equals, so equal filters hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(objectType);
    }
}


public class PathListViewItemFilter : ListViewItemFilter
{
    private readonly string restriction;

    /// <summary>
    /// The restriction is stored as given; null or empty means no path restriction.
    /// </summary>
    public PathListViewItemFilter(string restriction)
    {
        this.restriction = restriction;
    }

    public override ListViewItemFilterType FilterType => ListViewItemFilterType.Path;


    public override bool DoesItemMeet(ListItem item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        if (item.EntityType != ListItemEntityType.DirectoryObject)
            return false;

        var obj = item.Entity as DirectoryObjectDto;
        if (obj == null)
            return false;

        // An empty restriction accepts any directory object DTO, deleted or not.
        if (string.IsNullOrEmpty(restriction))
            return true;

        // Past this point only objects with deleted-object info and a last known parent can pass.
        // The test uses that parent, not the object's own location.
        if (obj.DeletedObjectInfo == null || string.IsNullOrEmpty(obj.DeletedObjectInfo.LastKnownParent))
            return false;

        var restrictionDn = new DN(restriction);
        var parentDn = new DN(obj.DeletedObjectInfo.LastKnownParent);

        // Example: restriction OU=Sales,DC=example,DC=com passes parent
        // OU=East,OU=Sales,DC=example,DC=com as a descendant and passes the same OU as equal, but
        // rejects OU=HR,DC=example,DC=com.
        if (parentDn.IsDescendantOf(restrictionDn) || parentDn.Equals(restrictionDn))
            return true;

        return false;
    }

    /// <summary>
    /// Narrower only when other is also a path filter whose restriction is equal under
    /// DN.StringComparer; a descendant path does not count.
    /// </summary>
    public override bool IsMoreSpecificFilter(ListViewItemFilter other)
    {
        var pathRestriction = other as PathListViewItemFilter;
        if (pathRestriction == null)
            return false;

        return DN.StringComparer.Equals(restriction, pathRestriction.restriction);
    }

    /// <summary>
    /// Equality and hashing compare the raw restriction string ordinally, not with
    /// DN.StringComparer.
    /// </summary>
    protected bool Equals(PathListViewItemFilter other)
    {
        return restriction == other.restriction;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) { return false; }
        if (ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != GetType()) { return false; }
        return Equals((PathListViewItemFilter)obj);
    }

    public override int GetHashCode()
    {
        return restriction == null ? 0 : restriction.GetHashCode();
    }
}


public class UsersListViewItemFilter : ListViewItemFilter
{
    private readonly UsersListViewItemFilterRestriction restriction;

    public UsersListViewItemFilter(UsersListViewItemFilterRestriction restriction)
    {
        this.restriction = restriction;
    }

    public override ListViewItemFilterType FilterType => ListViewItemFilterType.Users;

    public override bool DoesItemMeet(ListItem item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        if (item.EntityType != ListItemEntityType.DirectoryObject)
            return false;

        // Only DirectoryUserDto entities are tested; other directory objects fail every
        // restriction, including Any.
        var obj = item.Entity as DirectoryUserDto;
        if (obj == null)
            return false;

        switch (restriction)
        {
            case UsersListViewItemFilterRestriction.Any:
                return true;
            case UsersListViewItemFilterRestriction.EnabledOnly:
                return !obj.AccountStatus.IsDisabled;
            case UsersListViewItemFilterRestriction.DisabledOnly:
                return obj.AccountStatus.IsDisabled;
            case UsersListViewItemFilterRestriction.LockedOutOnly:
                return obj.AccountStatus.IsLocked;
            case UsersListViewItemFilterRestriction.ExpiredOnly:
                // A missing account expiration date fails this restriction; an existing date must
                // be earlier than the current UTC time.
                return obj.AccountStatus.ExpirationDate != null && obj.AccountStatus.ExpirationDate < DateTime.UtcNow;
            case UsersListViewItemFilterRestriction.PasswordExpiredOnly:
                // Passes only when the password's expiration status is the enum's default value
                // and an expiration date exists that is earlier than the current UTC time.
                return obj.PasswordStatus.ExpirationStatus == default(DirectoryPasswordExpirationStatus)
                       && obj.PasswordStatus.ExpirationDate != null && obj.PasswordStatus.ExpirationDate < DateTime.UtcNow;
            default:
                // Restriction values outside the handled cases throw NotSupportedException.
                throw new NotSupportedException();
        }
    }

    public override bool IsMoreSpecificFilter(ListViewItemFilter other)
    {
        var usersFilter = other as UsersListViewItemFilter;
        if (usersFilter == null)
            return false;

        // True when this filter is Any or both restrictions are equal. For example, Any against
        // DisabledOnly gives true, while DisabledOnly against Any gives false.
        return restriction == UsersListViewItemFilterRestriction.Any || restriction == usersFilter.restriction;
    }

    protected bool Equals(UsersListViewItemFilter other)
    {
        return restriction == other.restriction;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) { return false; }
        if (ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != GetType()) { return false; }
        return Equals((UsersListViewItemFilter)obj);
    }

    /// <summary>
    /// The hash is the enum's numeric value, consistent with Equals comparing restrictions
    /// directly.
    /// </summary>
    public override int GetHashCode()
    {
        return (int)restriction;
    }
}
