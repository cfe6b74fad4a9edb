/*
 * Recipient kinds stored as bytes and numbered from 1 upward, so zero names no member.
 */
using System.Configuration;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
	[Description("RecipentTypes")]
	public enum RecipentTypes : byte
	{
		MailboxEnabledUser = 1,
		MailEnabledUser,
		MailEnabledContact,
		MailEnabledGroup,
		MailEnabledUserAndContact
	}
}
