/*
 * Defines a request with no parameters and a handler that lists every structural object class
 * usable by the web layer. The handler reads all classes from the schema service and keeps only
 * those that belong to a directory type or appear on a small allow list. It converts each kept
 * class to a DTO in schema order.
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
	/// <summary>
	/// Carries no filters; every call returns the same selection for the current schema.
	/// </summary>
	public class GetDirectorySchemaObjectTypesRequest : IRequest<IList<DirectorySchemaObjectTypeDto>>
	{
		public GetDirectorySchemaObjectTypesRequest()
		{
		}
	}


	[ServiceRegistration(typeof(IRequestHandler<GetDirectorySchemaObjectTypesRequest, IList<DirectorySchemaObjectTypeDto>>))]
	public class GetDirectorySchemaObjectTypesRequestHandler : IRequestHandler<GetDirectorySchemaObjectTypesRequest, IList<DirectorySchemaObjectTypeDto>>
	{
		/// <summary>
		/// Class names that are admitted even though their DirectoryType is None. The match ignores
		/// case.
		/// </summary>
		private static readonly HashSet<string> availableBackendTypes = new HashSet<string> (StringComparer.OrdinalIgnoreCase) { "adm-BusinessUnit" };


		private readonly IDirectorySchemaOps schemaOps;


		public GetDirectorySchemaObjectTypesRequestHandler(IDirectorySchemaOps schemaOps)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException("schemaOps");
		}


		public Task<IList<DirectorySchemaObjectTypeDto>> Handle(GetDirectorySchemaObjectTypesRequest request, CancellationToken cancellationToken)
		{
			IReadOnlyList<ObjectClass> objectClasses = schemaOps.GetAllObjectClasses();
			// Sized for the worst case; the filters below usually keep fewer classes.
			var resultList = new List<DirectorySchemaObjectTypeDto>(objectClasses.Count);
			foreach (ObjectClass objectClass in objectClasses)
			{
				// Object types without a directory type are not included unless explicitly allowed

				if (objectClass.Kind == ObjectClassKind.Structural)
				{
					// A structural class whose DirectoryType is not None passes. A structural
					// class named "adm-BusinessUnit" (in any letter case) with DirectoryType None
					// also passes. Any other class with None is dropped, and non-structural
					// classes never reach this test.
					if ((objectClass.DirectoryType != DirectoryTypes.None) || availableBackendTypes.Contains(objectClass.Name))
					{
						DirectorySchemaObjectTypeDto result = DirectorySchemaObjectTypeDto.Create(objectClass);
						resultList.Add(result);
					}
				}
			}
			return Task.FromResult<IList<DirectorySchemaObjectTypeDto>> (resultList);
		}
	}
}
