/*
 * Pairs the target directory object with the mailbox creation settings, which the constructor
 * takes and the property can later replace.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class CreateMailboxRequest : DirectoryObjectRequestBase
	{
		private ExchangeCreateMailboxModel mailboxParameters;

		public CreateMailboxRequest(DirectoryObjectKey directoryObject, ExchangeCreateMailboxModel mailboxParameters)
			: base(directoryObject)
		{
			this.mailboxParameters = mailboxParameters;
		}

		/// <summary>
		/// Validation requires the settings to be present, but the constructor stores a null value
		/// without checking.
		/// </summary>
		[Required]
		public ExchangeCreateMailboxModel MailboxParameters
		{
			get => mailboxParameters;
			set => mailboxParameters = value;
		}
	}
}
