/*
 * Extends the security descriptor provider with two modify methods that return identity PowerShell
 * commands, one for a mailbox and one for the AD object, and a query of mailbox auto-mapping for a
 * list of trustees.
 */
using System.Collections.Generic; 

using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Security;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    internal interface IPowerShellSecurityDescriptorProvider :
		ISecurityDescriptorProvider
	{
		/// <summary>
		/// Returns the commands needed to apply the changes instead of applying them directly.
		/// </summary>
		IList<IdentityPowerShellCommand> ModifyMailboxSecurityDescriptor(
			AdmObjectReference newOwner, IList<AceModification> aceModifications);

		/// <summary>
		/// Unlike the mailbox variant, this takes no new owner, so only ACE modifications are
		/// passed in.
		/// </summary>
		IList<IdentityPowerShellCommand> ModifyADObjectSecurityDescriptor(
			IList<AceModification> aceModifications);

		bool[] GetMailboxAutoMappingsFor(IAdmObject admObject, IList<AdmObjectReference> trustees);
	}
}
