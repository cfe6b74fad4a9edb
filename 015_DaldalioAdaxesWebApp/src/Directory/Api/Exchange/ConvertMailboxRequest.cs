/*
 * Request for a directory object and the mailbox type it should be converted to; the target type
 * is the only thing it adds to the shared base.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class ConvertMailboxRequest : DirectoryObjectRequestBase
	{
		public ConvertMailboxType ConvertTo
		{
			get;
			set;
		}
	}
}
