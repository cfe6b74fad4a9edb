/*
 * The two ADAM operations master roles: DomainNamingMaster is 0, SchemaMaster is 1.
 */
#nullable enable
namespace Daldalio.Adaxes.Backend;

public enum AdamFsmoRole
{
    DomainNamingMaster,
    SchemaMaster
}
