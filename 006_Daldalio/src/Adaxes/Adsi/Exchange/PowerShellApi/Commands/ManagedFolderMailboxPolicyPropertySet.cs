/*
 * Adds no entries of its own, so its Properties are only those its ConfigurationObjectPropertySet
 * base registers.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class ManagedFolderMailboxPolicyPropertySet : ConfigurationObjectPropertySet
	{
		public ManagedFolderMailboxPolicyPropertySet()
		{
		}
	}
}
