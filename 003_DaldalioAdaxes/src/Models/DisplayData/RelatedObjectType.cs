/*
 * Kinds of related object, implicitly numbered from Object at 0 to Requester at 16, so inserting a
 * member shifts every later value.
 */
namespace Daldalio.Adaxes.Models.DisplayData
{
	public enum RelatedObjectType // ADM_RELATEDOBJECTTYPE_ENUM
	{
		Object = 0,
		TargetObject,
		Parent,
		Member,
		NewLocation,
		MailboxLocation,
		ForwardTo,
		SendAs,
		SendOnBehalf,
		FullAccess,
		Trustee,
		AcceptMessagesFrom,
		RejectMessagesFrom,
		Moderator,
		Sender,
		Delegate,
		Requester,
	}
}
