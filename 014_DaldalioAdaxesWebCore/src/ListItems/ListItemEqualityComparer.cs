/*
 * Compares list items by the identity of their entities, ignoring item id and style. Items with
 * different entity types never match. Directory objects and approval requests match by GUID, log
 * records match by operation id, and other entity types use the entity's own Equals. GetHashCode
 * follows the same split, so equal items hash alike in sets and dictionaries.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
    /// <summary>
    /// Средство сравнения элементов списка.
    /// </summary>
    public abstract class ListItemEqualityComparer : EqualityComparer<ListItem>
    {
        public static readonly ListItemEqualityComparer ByEntity = new ByEntityEqualityComparer();

        class ByEntityEqualityComparer : ListItemEqualityComparer
        {
            public override bool Equals(ListItem x, ListItem y)
            {
                // Two nulls are equal; a single null is unequal to anything.
                if (x == null || y == null)
                {
                    return (x == null && y == null);
                }

                if (x.EntityType != y.EntityType)
                {
                    return false;
                }

                switch (x.EntityType)
                {
                    case ListItemEntityType.DirectoryObject:
                    case ListItemEntityType.ApprovalRequest:
                    {
                        // The casts assume the entity type tag matches the entity's class; a
                        // mismatch throws InvalidCastException.
                        var xo = (DirectoryObjectDto)x.Entity;
                        var yo = (DirectoryObjectDto)y.Entity;
                        return xo.Guid.Equals(yo.Guid);
                    }

                    case ListItemEntityType.LogRecord:
                    {
                        var xo = (LogRecordListItemEntity)x.Entity;
                        var yo = (LogRecordListItemEntity)y.Entity;
                        // String == is ordinal and case-sensitive, which matches the ordinal hash
                        // below.
                        return xo.OperationId == yo.OperationId;
                    }

                    default:
                        return object.Equals(x.Entity, y.Entity);
                }
            }

            public override int GetHashCode(ListItem obj)
            {
                // Unlike Equals, a null item throws here.
                ExceptionHelper.ThrowIfNull(obj, "obj");

                int hashCode = obj.EntityType.GetHashCode();
                switch (obj.EntityType)
                {
                    case ListItemEntityType.DirectoryObject:
                    case ListItemEntityType.ApprovalRequest:
                    {
                        var item = (DirectoryObjectDto)obj.Entity;
                        // Multiplication binds tighter than XOR, so this is (hashCode * 397) ^
                        // guidHash.
                        hashCode = hashCode * 397 ^ item.Guid.GetHashCode();
                        break;
                    }

                    case ListItemEntityType.LogRecord:
                    {
                        var item = (LogRecordListItemEntity)obj.Entity;
                        hashCode = hashCode * 397 ^ item.OperationId.GetHashCode(System.StringComparison.Ordinal);
                        break;
                    }

                    default:
                        // The entity is never null, because the ListItem constructor rejects a
                        // null entity.
                        hashCode = hashCode * 397 ^ obj.Entity.GetHashCode();
                        break;
                }
                return hashCode;
            }
        }
    }
}
