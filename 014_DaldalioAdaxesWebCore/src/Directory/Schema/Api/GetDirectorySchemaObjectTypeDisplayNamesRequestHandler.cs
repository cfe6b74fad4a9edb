/*
 * Resolves each requested object-class name through the schema and pairs the class's name with its
 * display name. Names are processed in request order. A name for which the schema returns null is
 * dropped, so the result can be shorter than the request. Work is synchronous, and the returned
 * task is already completed.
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
	[ServiceRegistration(typeof(IRequestHandler<GetDirectorySchemaObjectTypeDisplayNamesRequest, IList<DirectorySchemaObjectTypeDisplayNameDto>>))]
	public class GetDirectorySchemaObjectTypeDisplayNamesRequestHandler
		: IRequestHandler<GetDirectorySchemaObjectTypeDisplayNamesRequest, IList<DirectorySchemaObjectTypeDisplayNameDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;

		public GetDirectorySchemaObjectTypeDisplayNamesRequestHandler(IDirectorySchemaOps schemaOps)
		{
			if (schemaOps == null)
			{
				throw new ArgumentNullException(nameof(schemaOps));
			}

			this.schemaOps = schemaOps;
		}

		/// <inheritdoc/>
		public Task<IList<DirectorySchemaObjectTypeDisplayNameDto>> Handle(GetDirectorySchemaObjectTypeDisplayNamesRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			// A null or empty name list yields an empty array instead of an error, and no schema
			// call is made.
			if (request.Names.IsNullOrEmpty())
			{
				return Task.FromResult<IList<DirectorySchemaObjectTypeDisplayNameDto>>(Array.Empty<DirectorySchemaObjectTypeDisplayNameDto>());
			}

			// Capacity is the request count, the upper bound on the result size.
			var result = new List<DirectorySchemaObjectTypeDisplayNameDto>(request.Names.Count);
			foreach (var name in request.Names)
			{
				// Duplicate names are looked up again each time and produce duplicate entries.
				var objectClass = this.schemaOps.GetObjectClass(name, suppressNotFoundException: false);
				if (objectClass != null)
				{
					// The DTO carries the schema's own class name, not the string from the
					// request.
					result.Add(new DirectorySchemaObjectTypeDisplayNameDto(objectClass.Name, objectClass.DisplayName));
				}
			}

			return Task.FromResult<IList<DirectorySchemaObjectTypeDisplayNameDto>>(result);
		}
	}
}
