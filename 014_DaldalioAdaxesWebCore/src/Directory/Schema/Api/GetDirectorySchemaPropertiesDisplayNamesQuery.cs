/*
 * Returns display-name information for a list of attribute names. For each name it combines the
 * general display name with the per-type friendly names reported by the schema service. Unlike the
 * by-name property lookup, it never checks whether the attribute exists, so every requested name
 * produces an entry.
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
	/// <summary>
	/// Input listing the attribute names whose display names are wanted.
	/// </summary>
	public class GetDirectorySchemaPropertiesDisplayNamesRequest : IRequest<IList<DirectorySchemaPropertyDisplayNameDto>>
	{
		/// <summary>
		/// List of attribute names
		/// </summary>
		public CommaSeparatedStringCollection Names { get; set; }		
	}
	
	
	[ServiceRegistration(typeof(IRequestHandler<GetDirectorySchemaPropertiesDisplayNamesRequest, IList<DirectorySchemaPropertyDisplayNameDto>>))]
	public class GetDirectorySchemaPropertiesDisplayNamesRequestHandler : IRequestHandler<GetDirectorySchemaPropertiesDisplayNamesRequest, IList<DirectorySchemaPropertyDisplayNameDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;

		
		public GetDirectorySchemaPropertiesDisplayNamesRequestHandler(IDirectorySchemaOps schemaOps)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException("schemaOps");
		}


		public Task<IList<DirectorySchemaPropertyDisplayNameDto>> Handle(GetDirectorySchemaPropertiesDisplayNamesRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// Only null short-circuits here; an empty collection reaches the loop and still yields
			// an empty list.
			if (request.Names == null)
				return Task.FromResult<IList<DirectorySchemaPropertyDisplayNameDto>> (Array.Empty<DirectorySchemaPropertyDisplayNameDto> ());

			var resultList = new List<DirectorySchemaPropertyDisplayNameDto>(request.Names.Count);
			foreach (string attributeName in request.Names)
			{
				// One DTO per requested name, in request order, duplicates included. Both lookups
				// run even for unknown names, and the DTO receives whatever they return.
				var displayNames = new DirectorySchemaPropertyDisplayNameDto(
						attributeName,
						schemaOps.GetAttributeDisplayName(attributeName, null),
						schemaOps.GetAttributeTypeSpecificFriendlyNames(attributeName) );
				resultList.Add(displayNames);
			}
			return Task.FromResult<IList<DirectorySchemaPropertyDisplayNameDto>> (resultList);
		}
	}
}
