/*
 * Immutable holder for a mailbox's alias, an alias template and the key of the mailbox storage.
 * All three are set in the constructor and read back through getter-only properties, and none is
 * checked, so any may be null.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	public class ExchangeCreateMailboxModel
	{
		private readonly string alias;
		private readonly string aliasTemplate;
		private readonly DirectoryObjectKey mailboxStorage;

		public ExchangeCreateMailboxModel(string alias, string aliasTemplate, DirectoryObjectKey mailboxStorage)
		{
			this.alias = alias;
			this.aliasTemplate = aliasTemplate;
			this.mailboxStorage = mailboxStorage;
		}

		public string Alias
		{
			get { return alias; }
		}

		public string AliasTemplate
		{
			get { return aliasTemplate; }
		}

		public DirectoryObjectKey MailboxStorage
		{ 
			get { return mailboxStorage; }
		}
	}
}
