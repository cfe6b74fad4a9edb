/*
 * Lists object types from the schema, either all classes or only those that have a given
 * attribute, and filters them down to structural classes. The handler can instead answer null when
 * the attribute filter matches as many classes as the whole schema holds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetObjectTypesRequest
		: IRequest<IList<ObjectTypeDto>>
	{
		public string WithProperty { get; set; }

		public bool ReturnNullIfAllObjectTypes { get; set; }
	}

	[ServiceRegistration(typeof(IRequestHandler<GetObjectTypesRequest, IList<ObjectTypeDto>>))]
	public class GetObjectTypesRequestHandler :
		IRequestHandler<GetObjectTypesRequest, IList<ObjectTypeDto>>
	{
		private static readonly HashSet<string> availableBackendTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"adm-BusinessUnit",
		};

		private readonly IDirectorySchemaOps schemaOps;

		public GetObjectTypesRequestHandler(
			IDirectorySchemaOps schemaOps
			)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException(nameof(schemaOps));
		}

		public Task<IList<ObjectTypeDto>> Handle(GetObjectTypesRequest request, CancellationToken cancellationToken)
		{
			var list = string.IsNullOrEmpty(request.WithProperty)
				? schemaOps.GetAllObjectClasses()
				: schemaOps.GetObjectClassesWithAttribute(request.WithProperty);
			// The null shortcut compares counts before the kind and DirectoryType filtering below,
			// so it reflects the raw schema lists and not the DTOs that would be returned.
			if (request.ReturnNullIfAllObjectTypes)
			{
				if (schemaOps.GetAllObjectClasses().Count == list.Count)
				{
					return Task.FromResult<IList<ObjectTypeDto>>(null);
				}
			}

			var result = new List<ObjectTypeDto>(list.Count);
			foreach (var item in list)
			{
				if (item.Kind != ObjectClassKind.Structural)
				{
					continue;
				}

				// Classes with a zero DirectoryType pass only if their name is in
				// availableBackendTypes, matched ignoring case.
				if (item.DirectoryType == 0 && !availableBackendTypes.Contains(item.Name))
				{
					continue;
				}

				result.Add(ObjectTypeDto.Create(item));
			}

			return Task.FromResult<IList<ObjectTypeDto>>(result);
		}
	}
}
