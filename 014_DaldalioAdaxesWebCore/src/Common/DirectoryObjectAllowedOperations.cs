using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.Common;

/// <summary>
/// Contains list of allowed operations on an object.
/// </summary>
public class DirectoryObjectAllowedOperations
{
    private bool canBeMoved;
    private bool canBeRenamed;
    private bool canBeDeletedAsLeaf;
    private bool canBeDeletedAsSubtree;
    private string[]? objectTypesAllowedToCreate;
    private string[]? propertiesAllowedToModify;
    private Guid[]? grantedExtendedRights;
    private ADM_EXCHANGEOPS_ENUM[]? exchangeAllowedOperations;
    private string[]? objectTypesAllowedToRestore;

    /// <summary>
    /// Compares the flags and string or GUID lists in order, with a null list equal only to another
    /// null list. ExchangeAllowedOperations plays no part in the comparison.
    /// </summary>
    public override bool Equals(object? obj)
    {
        var other = obj as DirectoryObjectAllowedOperations;
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;

        if (canBeMoved != other.canBeMoved) return false;
        if (canBeRenamed != other.canBeRenamed) return false;
        if (canBeDeletedAsLeaf != other.canBeDeletedAsLeaf) return false;
        if (canBeDeletedAsSubtree != other.canBeDeletedAsSubtree) return false;

        // SequenceEqual is order-sensitive, so the same entries in another order do not compare
        // equal.
        if (objectTypesAllowedToCreate != null && other.objectTypesAllowedToCreate != null)
        {
            if (!objectTypesAllowedToCreate.SequenceEqual(other.objectTypesAllowedToCreate)) return false;
        }
        else
        {
            if (objectTypesAllowedToCreate == null && other.objectTypesAllowedToCreate != null) return false;
            if (objectTypesAllowedToCreate != null && other.objectTypesAllowedToCreate == null) return false;
        }

        if (propertiesAllowedToModify != null && other.propertiesAllowedToModify != null)
        {
            if (!propertiesAllowedToModify.SequenceEqual(other.propertiesAllowedToModify)) return false;
        }
        else
        {
            if (propertiesAllowedToModify == null && other.propertiesAllowedToModify != null) return false;
            if (propertiesAllowedToModify != null && other.propertiesAllowedToModify == null) return false;
        }

        if (grantedExtendedRights != null && other.grantedExtendedRights != null)
        {
            if (!grantedExtendedRights.SequenceEqual(other.grantedExtendedRights)) return false;
        }
        else
        {
            if (grantedExtendedRights == null && other.grantedExtendedRights != null) return false;
            if (grantedExtendedRights != null && other.grantedExtendedRights == null) return false;
        }

        if (objectTypesAllowedToRestore != null && other.objectTypesAllowedToRestore != null)
        {
            if (!objectTypesAllowedToRestore.SequenceEqual(other.objectTypesAllowedToRestore)) return false;
        }
        else
        {
            if (objectTypesAllowedToRestore == null && other.objectTypesAllowedToRestore != null) return false;
            if (objectTypesAllowedToRestore != null && other.objectTypesAllowedToRestore == null) return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // Multiplying by 397 is allowed to wrap; unchecked keeps that from throwing when overflow
        // checks are on.
        unchecked
        {
            var hash = -29418095;

            // Each true flag toggles the same bit pattern, so two true flags cancel out. The hash
            // still agrees with Equals, but it tells flag combinations apart poorly.
            hash ^= (canBeMoved ? 397 : 0);
            hash ^= (canBeRenamed ? 397 : 0);
            hash ^= (canBeDeletedAsLeaf ? 397 : 0);
            hash ^= (canBeDeletedAsSubtree ? 397 : 0);

            // A null list and an empty list hash the same, which is allowed because hashes of
            // unequal objects may collide.
            if (objectTypesAllowedToCreate != null)
            {
                foreach (var e in objectTypesAllowedToCreate)
                {
                    // Null entries are skipped, so the hash depends on order and content just as
                    // SequenceEqual does.
                    if (e != null) hash = (hash * 397) ^ StringComparer.Ordinal.GetHashCode(e);
                }
            }

            if (propertiesAllowedToModify != null)
            {
                foreach (var e in propertiesAllowedToModify)
                {
                    if (e != null) hash = (hash * 397) ^ StringComparer.Ordinal.GetHashCode(e);
                }
            }

            if (grantedExtendedRights != null)
            {
                foreach (var e in grantedExtendedRights)
                {
                    hash = (hash * 397) ^ e.GetHashCode();
                }
            }

            if (objectTypesAllowedToRestore != null)
            {
                foreach (var e in objectTypesAllowedToRestore)
                {
                    if (e != null) hash = (hash * 397) ^ StringComparer.Ordinal.GetHashCode(e);
                }
            }

            return hash;
        }
    }

    /// <summary>
    /// Indicates whether the current user is allowed to move the object
    /// within the directory.
    /// </summary>
    public bool CanBeMoved
    {
        get => this.canBeMoved;
        set => this.canBeMoved = value;
    }

    /// <summary>
    /// Indicates whether the current user is allowed to rename the object.
    /// </summary>
    public bool CanBeRenamed
    {
        get => this.canBeRenamed;
        set => this.canBeRenamed = value;
    }

    /// <summary>
    /// Tells if the current user is able to delete the object as leaf.
    /// </summary>
    public bool CanBeDeletedAsLeaf
    {
        get => this.canBeDeletedAsLeaf;
        set => this.canBeDeletedAsLeaf = value;
    }

    /// <summary>
    /// Tells if the current user is able to delete the object as subtree.
    /// </summary>
    public bool CanBeDeletedAsSubtree
    {
        get => this.canBeDeletedAsSubtree;
        set => this.canBeDeletedAsSubtree = value;
    }

    /// <summary>
    /// List of object types allowed to create in the target object.
    /// </summary>
    public string[]? ObjectTypesAllowedToCreate
    {
        get => this.objectTypesAllowedToCreate;
        set => this.objectTypesAllowedToCreate = value;
    }

    /// <summary>
    /// List of object attributes that the current user is granted to modify.
    /// </summary>
    public string[]? PropertiesAllowedToModify
    {
        get => this.propertiesAllowedToModify;
        set => this.propertiesAllowedToModify = value;
    }

    /// <summary>
    /// List of granted to the user extended rights.
    /// </summary>
    public Guid[]? GrantedExtendedRights
    {
        get => this.grantedExtendedRights;
        set => this.grantedExtendedRights = value;
    }

    /// <summary>
    /// List of allowed to the user mail-related operations.
    /// </summary>
    public ADM_EXCHANGEOPS_ENUM[]? ExchangeAllowedOperations
    {
        get => this.exchangeAllowedOperations;
        set => this.exchangeAllowedOperations = value;
    }

    /// <summary>
    /// The object types of objects that can be restored to the target object.
    /// </summary>
    public string[]? ObjectTypesAllowedToRestore
    {
        get => this.objectTypesAllowedToRestore;
        set => this.objectTypesAllowedToRestore = value;
    }
}
