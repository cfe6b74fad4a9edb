/*
 * Operation request for moving one object's mailbox. The Required attribute makes a null
 * MoveMailboxParameters invalid.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class MoveMailboxRequest : DirectoryObjectOperationRequest
{
	[Required]
	public ExchangeMoveMailboxParameters MoveMailboxParameters { get; set; }
}
