/*
 * Request message carrying a comma-separated list of object-type names for which schema
 * object-type DTOs are requested.
 */
using System.Collections.Generic;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetDirectorySchemaObjectTypesByNameRequest : IRequest<IList<DirectorySchemaObjectTypeDto>>
	{
		public CommaSeparatedStringCollection Names { get; set; }
	}
}
