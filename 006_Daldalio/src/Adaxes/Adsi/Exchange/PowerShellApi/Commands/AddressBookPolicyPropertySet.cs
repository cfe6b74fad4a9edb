/*
 * Adds no properties of its own and carries only the configuration-object fields it inherits.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class AddressBookPolicyPropertySet :
		ConfigurationObjectPropertySet
	{
	}
}
