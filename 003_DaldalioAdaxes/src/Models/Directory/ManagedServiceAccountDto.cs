/*
 * Directory object DTO for managed service accounts, adding account and password status.
 */
namespace Daldalio.Adaxes.Models.Directory;

public class ManagedServiceAccountDto : DirectoryObjectDto
{
    public DirectoryAccountStatusDto AccountStatus { get; set; }


    public DirectoryPasswordStatusDto PasswordStatus { get; set; }


    /// <summary>
    /// Fixes the type code and passes null as the first base argument; the other constructor
    /// forwards a guid, a DN and an object type.
    /// </summary>
    public ManagedServiceAccountDto()
        : base(null, DirectoryObjectTypeCode.ManagedServiceAccount)
    {
    }


    public ManagedServiceAccountDto(Guid guid, string dn, string objectType)
        : base(guid, dn, objectType, DirectoryObjectTypeCode.ManagedServiceAccount)
    {
    }
}
