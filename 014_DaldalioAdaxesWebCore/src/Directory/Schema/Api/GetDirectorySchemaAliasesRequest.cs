/*
 * Request message with an optional comma-separated list of object types; the handler returns the
 * property aliases usable by those types.
 */
using System.Collections.Generic;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetDirectorySchemaAliasesRequest : IRequest<IList<DirectoryPropertyAliasDto>>
	{
		public CommaSeparatedStringCollection ObjectTypes { get; set; }
	}
}
