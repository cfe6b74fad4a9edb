/*
 * Mailbox database field options whose value is an array of database GUIDs.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class MailboxDBOptionsDto : FieldOptionsDto<Guid[]>
	{
	}
}
