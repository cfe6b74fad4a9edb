/*
 * Mailbox database model filled by the server wrapper. Its DN is set only for DN-form paths, and
 * its display name may carry the storage group as a suffix. It also holds the server's display
 * name, the mailbox count and the GUID converted from raw bytes.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class MailboxDatabase
	{
		private string dn;
		private string displayName;
		private string serverDisplayName;
		private int mailboxCount;
		private Guid objectGuid;

		#region Properties

		public string DN
		{
			get
			{
				return dn;
			}
			set
			{
				dn = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		public string ServerDisplayName
		{
			get
			{
				return serverDisplayName;
			}
			set
			{
				serverDisplayName = value;
			}
		}

		public int MailboxCount
		{
			get
			{
				return mailboxCount;
			}
			set
			{
				mailboxCount = value;
			}
		}

		public Guid ObjectGuid
		{
			get
			{
				return objectGuid;
			}
			set
			{
				objectGuid = value;
			}
		}

		#endregion
	}
}
