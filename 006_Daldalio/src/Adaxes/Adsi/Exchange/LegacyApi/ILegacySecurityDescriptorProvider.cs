using Daldalio.Adaxes.Adsi.Exchange.Security;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Represents an object that provides an appropriate interface for manipulating
	/// security descriptors using Exchange LegacyApi.
	/// </summary>
	internal interface ILegacySecurityDescriptorProvider : ISecurityDescriptorProvider
	{
		/// <summary>
		/// Modifies mailbox security descriptor.
		/// </summary>
		/// <param name="recipient">Recipient.</param>
		/// <param name="newOwner">New recipient owner (<b>can</b> be <see langword="null"/>).</param>
		/// <param name="aceModifications">A list of DACL entries to be removed or added.</param>
		void ModifyMailboxSecurityDescriptor(IAdmObject recipient, string newOwner, IList<AceModification> aceModifications);

		/// <summary>
		/// Modifies general AD object security descriptor.
		/// </summary>
		/// <param name="recipient">Recipient.</param>
		/// <param name="aceModifications">A list of DACL entries to be removed or added.</param>
		void ModifyADObjectSecurityDescriptor(IAdmObject recipient, IList<AceModification> aceModifications);
	}
}
