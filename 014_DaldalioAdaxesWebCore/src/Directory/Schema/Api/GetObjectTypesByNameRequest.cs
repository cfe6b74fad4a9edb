/*
 * Looks up object classes by name and returns full object type DTOs built by ObjectTypeDto.Create,
 * as a MediatR request with its handler registered for DI. Each name is looked up in the order
 * given, and only names the schema resolves to a class reach the result.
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
	public class GetObjectTypesByNameRequest
		: IRequest<IList<ObjectTypeDto>>
	{
		[Required]
		public string[] Names { get; set; }
	}

	[ServiceRegistration(typeof(IRequestHandler<GetObjectTypesByNameRequest, IList<ObjectTypeDto>>))]
	public class GetObjectTypesByNameRequestHandler :
		IRequestHandler<GetObjectTypesByNameRequest, IList<ObjectTypeDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;

		public GetObjectTypesByNameRequestHandler(
			IDirectorySchemaOps schemaOps
			)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException(nameof(schemaOps));
		}

		public Task<IList<ObjectTypeDto>> Handle(GetObjectTypesByNameRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			if (request.Names.IsNullOrEmpty())
			{
				return Task.FromResult<IList<ObjectTypeDto>>(Array.Empty<ObjectTypeDto>());
			}

			// The capacity equals the number of names, which is the upper bound on results because
			// unresolved names are skipped.
			var result = new List<ObjectTypeDto>(request.Names.Length);
			foreach (var name in request.Names)
			{
				var item = schemaOps.GetObjectClass(name, true);
				if (item != null)
				{
					result.Add(ObjectTypeDto.Create(item));
				}
			}

			return Task.FromResult<IList<ObjectTypeDto>>(result);
		}
	}
}
