/*
 * Declares a configuration-object property set that adds no properties of its own.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class RoleAssignmentPolicyPropertySet : ConfigurationObjectPropertySet
{
}
