/*
 * Turns a list of object class names into schema DTOs. For each name it asks the schema service
 * for the class and builds a DTO with DirectorySchemaObjectTypeDto.Create. Names the service does
 * not resolve are skipped. The result keeps the order of the request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	[ServiceRegistration(typeof(IRequestHandler<GetDirectorySchemaObjectTypesByNameRequest, IList<DirectorySchemaObjectTypeDto>>))]
	public class GetDirectorySchemaObjectTypesByNameRequestHandler : IRequestHandler<GetDirectorySchemaObjectTypesByNameRequest, IList<DirectorySchemaObjectTypeDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;


		public GetDirectorySchemaObjectTypesByNameRequestHandler(IDirectorySchemaOps schemaOps)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException("schemaOps");
		}


		public Task<IList<DirectorySchemaObjectTypeDto>> Handle(GetDirectorySchemaObjectTypesByNameRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// A null or empty name list returns an empty array without querying the schema.
			if (request.Names.IsNullOrEmpty())
				return Task.FromResult<IList<DirectorySchemaObjectTypeDto>> (Array.Empty<DirectorySchemaObjectTypeDto>());

			// The capacity is only an upper bound, because unresolved names add nothing. Duplicate
			// names are not merged, so a repeated name produces one DTO per occurrence.
			var objectTypes = new List<DirectorySchemaObjectTypeDto> (request.Names.Count);
			foreach (var objectTypeName in request.Names)
			{
				var objectClass = schemaOps.GetObjectClass(objectTypeName, true);
				if (objectClass != null)
					objectTypes.Add(DirectorySchemaObjectTypeDto.Create(objectClass));
			}
			// All the work happens synchronously, and the result is handed back as an already
			// completed task.
			return Task.FromResult<IList<DirectorySchemaObjectTypeDto>> (objectTypes);
		}
	}

}
