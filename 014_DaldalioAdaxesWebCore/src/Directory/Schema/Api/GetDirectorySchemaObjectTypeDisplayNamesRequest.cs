/*
 * Request message naming object classes, as a comma-separated list, whose display names the
 * handler should look up.
 */
using System.Collections.Generic;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetDirectorySchemaObjectTypeDisplayNamesRequest : IRequest<IList<DirectorySchemaObjectTypeDisplayNameDto>>
	{
		public CommaSeparatedStringCollection Names { get; set; }
	}
}
