/*
 * Looks up attribute definitions by name and returns schema property DTOs for those that exist.
 * Each DTO is built with both on-premises and Azure AD directory flags passed in. Its display name
 * is the friendly name obtained without an object class. Unknown names are skipped, and the output
 * follows the request order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	/// <summary>
	/// Input for the by-name lookup; Names holds the attribute names to resolve.
	/// </summary>
	public class GetDirectorySchemaPropertiesByNameRequest : IRequest<IList<DirectorySchemaPropertyDto>>
	{
		/// <summary>
		/// List of attribute names
		/// </summary>
		public CommaSeparatedStringCollection Names { get; set; }
	}
	
	
	[ServiceRegistration(typeof(IRequestHandler<GetDirectorySchemaPropertiesByNameRequest, IList<DirectorySchemaPropertyDto>>))]
	internal class GetDirectorySchemaPropertiesByNameRequestHandler : IRequestHandler<GetDirectorySchemaPropertiesByNameRequest, IList<DirectorySchemaPropertyDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;

		
		public GetDirectorySchemaPropertiesByNameRequestHandler(IDirectorySchemaOps schemaOps)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException("schemaOps");
		}
		
		
		public Task<IList<DirectorySchemaPropertyDto>> Handle(GetDirectorySchemaPropertiesByNameRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// A null or empty name list returns an empty array and skips every schema call.
			if (request.Names == null || request.Names.Count == 0)
				return Task.FromResult<IList<DirectorySchemaPropertyDto>> (Array.Empty<DirectorySchemaPropertyDto> ());

			var resultList = new List<DirectorySchemaPropertyDto>(request.Names.Count);
			foreach (string schemaName in request.Names)
			{
				// Attributes the schema does not resolve are skipped silently. Repeated names are
				// not deduplicated, so each occurrence yields its own DTO.
				AttributeType attribute = schemaOps.GetAttribute (schemaName, true);
				if (attribute != null)
				{
					// The directory-type argument is fixed to OnPremise | AzureAD no matter which
					// request is served. The null object-class argument asks for the friendly name
					// that is not tied to any class.
					DirectorySchemaPropertyDto result = DirectorySchemaPropertyDto.Create(attribute, DirectoryTypes.OnPremise | DirectoryTypes.AzureAD, schemaOps.GetAttributeFriendlyName(attribute.Name, null));
					resultList.Add(result);
				}
			}
			return Task.FromResult<IList<DirectorySchemaPropertyDto>> (resultList);
		}
	}
}
