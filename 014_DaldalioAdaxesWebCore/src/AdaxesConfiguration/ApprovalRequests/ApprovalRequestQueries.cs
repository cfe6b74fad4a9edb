/*
 * Lists the directory objects that appear as requestors or processors of approval requests
 * matching a set of query parameters. Each public method loads the well-known approval request
 * container and runs FindApprovalRequests with the parameters. It then reads one GUID attribute
 * from every result and removes duplicates with a HashSet. If any GUIDs remain,
 * GetObjectsByGuidsAsync looks them up across all managed domains and returns them as DTOs. The
 * constructor does not null-check its dependencies.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	[ServiceRegistration(typeof(IApprovalRequestQueries))]
	public class ApprovalRequestQueries : IApprovalRequestQueries
	{
		private readonly IDirectoryObjectProvider objectProvider;
		private readonly CreateDirectoryObjectDtoParametersFactory createParamsFactory;

		public ApprovalRequestQueries(IDirectoryObjectProvider objectProvider, CreateDirectoryObjectDtoParametersFactory createParamsFactory)
		{
			this.objectProvider = objectProvider;
			this.createParamsFactory = createParamsFactory;
		}

		public async Task<DirectoryObjectDto[]> GetRequestorsAsync(ApprovalRequestQueryParamsDto parameters)
		{
			ExceptionHelper.ThrowIfNull(parameters, "parameters");
			var approvalRequestsContainer = await objectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequests);
			var searchResult = approvalRequestsContainer.FindApprovalRequests(parameters);
			// Only the requestor GUID attribute is fetched for each result.
			var results = searchResult.ExecuteAsSearchResults(new string[] { "adm-ApprovalRequestorGuid" });
			var requestorGuids = new HashSet<Guid>();
			foreach (var result in results)
			{
				var guid = result.GetGuidValue("adm-ApprovalRequestorGuid");
				// Results without the attribute are skipped. For example, three requests made by
				// two users yield two GUIDs.
				if (guid != null)
					requestorGuids.Add(guid.Value);
			}
			// With no GUIDs, the method returns an empty array without running the cross-domain
			// search.
			if (requestorGuids.Count == 0)
				return Array.Empty<DirectoryObjectDto>();
			return await GetObjectsByGuidsAsync(requestorGuids);
		}

		public async Task<DirectoryObjectDto[]> GetProcessedByAsync(ApprovalRequestQueryParamsDto parameters)
		{
			ExceptionHelper.ThrowIfNull(parameters, "parameters");
			var approvalRequestsContainer = await objectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequests);
			var searchResult = approvalRequestsContainer.FindApprovalRequests(parameters);
			// Only the processor GUID attribute is fetched; unprocessed requests that lack it are
			// skipped below.
			var results = searchResult.ExecuteAsSearchResults(new string[] { "adm-ProcessedByGuid" });
			var processedByGuids = new HashSet<Guid>();
			foreach (var result in results)
			{
				var guid = result.GetGuidValue("adm-ProcessedByGuid");
				if (guid != null)
					processedByGuids.Add(guid.Value);
			}
			// As above, no GUIDs means no cross-domain search.
			if (processedByGuids.Count == 0)
				return Array.Empty<DirectoryObjectDto>();
			return await GetObjectsByGuidsAsync(processedByGuids);
		}

		private async Task<DirectoryObjectDto[]> GetObjectsByGuidsAsync(ICollection<Guid> objectIds)
		{
			// The search starts from the managed-domains object, so a single search covers every
			// managed domain.
			IDirectoryObject domain = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ManagedDomains);
			IDirectorySearcher crossDomainSearch = domain.As<ICrossDomainSearch>().FindInAllDomains();

			crossDomainSearch.Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria.Create(objectIds, "*");
			crossDomainSearch.CreateObjectParameters = createParamsFactory(null, true);
			using IDirectorySearchResultIterator result = crossDomainSearch.Execute();
			return await result.GetAllAsync();
		}
	}
}
