/*
 * Declares getting an object's directory or mailbox security descriptor, plus enums for supported
 * extended rights and for adding or removing ACEs.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Security
{
	internal enum ADAceExtendedRight
	{
		Unsupported,
		SendAs
	}

	internal enum AceModificationType
	{
		Add,
		Remove
	}

    internal interface ISecurityDescriptorProvider
	{
		ADObjectSecurityDescriptor GetADObjectSecurityDescriptor(IAdmObject admObject);
		MailboxSecurityDescriptor GetMailboxSecurityDescriptor(IAdmObject admObject);
	}
}
