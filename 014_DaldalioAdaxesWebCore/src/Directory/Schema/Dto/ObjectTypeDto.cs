using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

public class ObjectTypeDto
{
    ///<summary>The LDAP short name of an object type, e.g. "user".</summary>
    public string Name { get; set; }
    ///<summary>The default display name of an object type, e.g. "User".</summary>
    public string DisplayName { get; set; }

    ///<summary>Directory type of an Active Directory or OpenCloud object.</summary>
    public DirectoryTypes DirectoryType { get; set; }

    /// <summary>The RDN type of an object type, e.g. "cn".</summary>
    public string RdnType { get; set; }

    /// <summary>
    /// Throws when objectClass is null. RdnType is taken from the item name of the class's RDN
    /// attribute.
    /// </summary>
    public static ObjectTypeDto Create(ObjectClass objectClass)
    {
        ExceptionHelper.ThrowIfNull(objectClass, "objectClass");

        return new ObjectTypeDto
        {
            Name = objectClass.Name,
            DisplayName = objectClass.DisplayName,
            DirectoryType = objectClass.DirectoryType,
            RdnType = objectClass.RdnAttribute.ItemName,
        };
    }
}
