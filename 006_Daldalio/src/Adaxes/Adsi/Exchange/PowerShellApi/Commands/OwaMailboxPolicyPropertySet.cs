/*
 * Adds no members; its properties come entirely from ConfigurationObjectPropertySet.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class OwaMailboxPolicyPropertySet : ConfigurationObjectPropertySet
    {
    }
}
