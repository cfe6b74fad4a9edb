/*
 * Answers a MediatR request with the names of managed domains whose default naming context the
 * backend can read with a non-empty name. Handle first tries one aggregated self-search over every
 * domain's naming context. If that search throws a not-found, invalid-domain or server-down error,
 * it falls back to GetAllowedDomainsSlow, which calls IsAllowed for each domain in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Api
{
	[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<string[]>, string[]>))]
	public class GetAllowedDomainsRequestHandler : IRequestHandler<GetEmptyRequest<string[]>, string[]>
	{
		private readonly IDirectoryObjectProvider objectProvider;
		private readonly IManagedDomainsUtils managedDomains;

		public GetAllowedDomainsRequestHandler(IDirectoryObjectProvider objectProvider, IManagedDomainsUtils managedDomains)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(managedDomains, nameof(managedDomains));

			this.objectProvider = objectProvider;
			this.managedDomains = managedDomains;
		}

		public async Task<string[]> Handle(GetEmptyRequest<string[]> request, CancellationToken cancellationToken)
		{
			// With no managed domains, no directory call is made and an empty array is returned.
			var domains = managedDomains.GetDomains(DirectoryTypes.All, true);
			if (domains.Count == 0)
			{
				return Array.Empty<string>();
			}

			var rootDSE = await this.objectProvider.GetWellKnownObjectAsync(Models.WellKnownDirectoryObject.BackendRootDse);

			// Each domain's naming context joins this aggregator as a search of the object itself,
			// so a single search covers all domains.
			var domainSearch = rootDSE.As<Directory.Search.IAggregateDirectorySearch>()
				.CreateAggregator(false);
			var nameAttributeArray = new[] { "name" };

			for (var i = 0; i < domains.Count; i++)
			{
				var domain = domains[i];

				this.objectProvider.GetObjectFast(new Models.DNDirectoryObjectKey(domain.DefaultNamingContext))
					.FindSelf()
					.AddToAggregator(domainSearch);
			}

			try
			{
				var searcher = domainSearch.GetResultSearcher();
				// Only the name attribute is requested, since it is the one value the filter below
				// reads.
				searcher.CreateObjectParameters = new Common.Dto.CreateDirectoryObjectDtoParameters(nameAttributeArray, null, null);
				using var iterator = searcher.Execute();
				var objects = await iterator.GetAllAsync();
				var resultList = new List<string>(objects.Length);
				foreach (var obj in objects)
				{
					// An object counts only if it returned a non-empty name. Its DomainName, not
					// the managed domain's Name, goes into the result.
					if (obj.Properties.TryGetValue("name", out var nameValue) &&
						!nameValue.IsNullOrEmpty())
					{
						resultList.Add(obj.DomainName);
					}
				}

				return resultList.ToArray();
			}
			catch (Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException)
			{
			}
			catch (Adaxes.Adsi.Exceptions.InvalidDomainException)
			{
			}
			catch (Adaxes.Adsi.Exceptions.DirectoryComException ex) when (Interop.ComHresult.GetErrorCode(ex.ErrorCode) == Interop.Win32Error.ERROR_DS_SERVER_DOWN)
			{
			}

			// Reached only after one of the three caught errors; any other exception from the
			// search reaches the caller.
			var resultStrings = await GetAllowedDomainsSlow(domains);
			return resultStrings;
		}

		private async Task<string[]> GetAllowedDomainsSlow(IReadOnlyList<ManagedDomainInfo> domains)
		{
			var result = new List<string>(domains.Count);

			foreach (var domain in domains)
			{
				if (await IsAllowed(domain))
					result.Add(domain.Name);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Reads the name of one domain's naming context and returns true only if it is non-empty.
		/// The listed directory errors, including an unavailable service, make the domain count as
		/// not allowed instead of failing the whole request; other exceptions propagate.
		/// </summary>
		private async Task<bool> IsAllowed(ManagedDomainInfo dto)
		{
			try
			{
				var namingContext = new Models.DNDirectoryObjectKey(dto.DefaultNamingContext);
				var name = await this.objectProvider.GetObjectFast(namingContext).GetPropertyValueAsync<string?>("name");
				return !string.IsNullOrEmpty(name);
			}
			catch (Adsi.Exceptions.DirectoryObjectNotFoundException)
			{
			}
			catch (Adsi.Exceptions.InvalidDomainException)
			{
			}
			catch (Adsi.Exceptions.ServiceUnavailableException)
			{
			}
			catch (Adsi.Exceptions.DirectoryComException ex) when (Interop.ComHresult.GetErrorCode(ex.ErrorCode) == Interop.Win32Error.ERROR_DS_SERVER_DOWN)
			{
			}

			return false;
		}
	}
}
