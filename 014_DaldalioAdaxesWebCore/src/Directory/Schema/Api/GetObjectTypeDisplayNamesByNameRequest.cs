/*
 * Resolves object class names into pairs of name and display name through the schema operations,
 * as a MediatR request with its handler. The handler looks up each requested name in turn and
 * keeps the order of Names. It leaves out names for which the schema returns nothing. The
 * registration attribute binds the handler to this request type for dependency injection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetObjectTypeDisplayNamesByNameRequest
		: IRequest<IList<ObjectTypeDisplayNameDto>>
	{
		[Required]
		public string[] Names { get; set; }
	}

	[ServiceRegistration(typeof(IRequestHandler<GetObjectTypeDisplayNamesByNameRequest, IList<ObjectTypeDisplayNameDto>>))]
	public class GetObjectTypeDisplayNamesRequestHandler :
		IRequestHandler<GetObjectTypeDisplayNamesByNameRequest, IList<ObjectTypeDisplayNameDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;

		public GetObjectTypeDisplayNamesRequestHandler(
			IDirectorySchemaOps schemaOps
			)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException(nameof(schemaOps));
		}

		public Task<IList<ObjectTypeDisplayNameDto>> Handle(GetObjectTypeDisplayNamesByNameRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			// A null or empty Names array yields an empty list rather than an exception, even
			// though the property is marked Required.
			if (request.Names.IsNullOrEmpty())
			{
				return Task.FromResult<IList<ObjectTypeDisplayNameDto>>(Array.Empty<ObjectTypeDisplayNameDto>());
			}

			var result = new List<ObjectTypeDisplayNameDto>(request.Names.Length);
			foreach (var name in request.Names)
			{
				// Names are not de-duplicated, so a name given twice that resolves appears twice
				// in the result.
				var item = schemaOps.GetObjectClass(name, true);
				if (item != null)
				{
					result.Add(new ObjectTypeDisplayNameDto(item.Name, item.DisplayName));
				}
			}

			return Task.FromResult<IList<ObjectTypeDisplayNameDto>>(result);
		}
	}
}
