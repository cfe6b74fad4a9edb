/*
 * Pairs the mailbox's directory object with the parameters for a move, which the constructor takes
 * and the property can later replace.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class MoveMailboxRequest : DirectoryObjectRequestBase
	{
		private ExchangeCreateMoveMailboxRequestParameters moveMailboxParameters;

		public MoveMailboxRequest(DirectoryObjectKey directoryObject, ExchangeCreateMoveMailboxRequestParameters moveMailboxParameters)
			: base(directoryObject)
		{
			this.moveMailboxParameters = moveMailboxParameters;
		}

		/// <summary>
		/// Validation requires move parameters; a null value passed to the constructor is stored
		/// unchecked and is caught only at this point.
		/// </summary>
		[Required]
		public ExchangeCreateMoveMailboxRequestParameters MoveMailboxParameters
		{
			get => moveMailboxParameters; 
			set => moveMailboxParameters = value;
		}
	}
}
