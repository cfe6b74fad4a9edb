using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Dto;

/// <summary>
/// Base data transfer object for a directory object, identified by GUID and distinguished name,
/// with a type name and a type code. The constructor requires a non-empty DN and type name, and
/// derives DomainName by parsing the DN. Properties uses the Models collection, imported under an
/// alias, and not the Common class of the same name.
/// </summary>
public class DirectoryObjectDto
{
    public DirectoryObjectDto(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode = DirectoryObjectTypeCode.General)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(dn, nameof(dn));
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        this.Guid = guid;
        this.DN = dn;
        this.ObjectType = objectType;
        this.ObjectTypeCode = objectTypeCode;

        var objectDN = new DN(dn);
        this.DomainName = Transform.ExtractDomainNameFromDN(objectDN);
    }

    public Guid Guid { get; set; }
    public string DN { get; set; }
    public string DisplayName { get; set; }
    public string ObjectType { get; set; }
    public string DomainName { get; set; }
    public DirectoryType DirectoryType { get; set; }

    /// <summary>
    /// Left out of the JSON when null, so objects that are not deleted carry no deleted-object
    /// block.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] 
    public DeletedObjectInfo DeletedObjectInfo { get; set; }
    public DirectoryObjectTypeCode ObjectTypeCode { get; }
    public DirectoryPropertyCollection Properties { get; } = new DirectoryPropertyCollection();
}
