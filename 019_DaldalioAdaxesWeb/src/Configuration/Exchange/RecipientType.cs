/*
 * Recipient kinds are numbered 1 to 5, so the default value 0 matches no named member.
 */
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
	#region RecipientType

	[Description("RecipentType")]
	public enum RecipientType
	{
		MailboxEnabledUser	= 1,
		MailEnabledUser,
		MailEnabledContact,
		MailEnabledGroup,
		MailEnabledUserAndContact
	}

	#endregion
}
