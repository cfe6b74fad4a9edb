/*
 * Answers a MediatR request with the names of the on-premise managed domains whose default naming
 * context object can be read. It first runs one aggregated search over all those domains and keeps
 * each result whose "name" property has a value. If that search throws one of the caught
 * domain-unavailable errors, it falls back to checking each domain separately, so one unreachable
 * domain does not hide the rest. If there are no managed domains, it returns an empty array at
 * once.
 */
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Api
{
    /// <summary>
    /// Handler for GetAllowedDomainsRequest.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetAllowedDomainsRequest, string[]>))]
    public class GetAllowedDomainsRequestHandler : IRequestHandler<GetAllowedDomainsRequest, string[]>
    {
        private readonly Common.IDirectoryObjectProvider objectProvider;
        private readonly IManagedDomainsUtils managedDomains;

        /// <summary>
        /// Creates a new instance of <see cref="GetAllowedDomainsRequestHandler"/>.
        /// </summary>
        public GetAllowedDomainsRequestHandler(Common.IDirectoryObjectProvider objectProvider, IManagedDomainsUtils managedDomains)
        {
            // Both dependencies are required; a null argument throws here rather than failing
            // later inside Handle.
            ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));
            ExceptionHelper.ThrowIfNull(managedDomains, nameof(managedDomains));

            this.objectProvider = objectProvider;
            this.managedDomains = managedDomains;
        }

        /// <inheritdoc />
        public async Task<string[]> Handle(GetAllowedDomainsRequest request, CancellationToken cancellationToken)
        {
            var domains = managedDomains.GetDomains(DirectoryTypes.OnPremise, true);
            if (domains.Count == 0)
            {
                return Array.Empty<string>();
            }

            // The aggregator is created from the well-known ManagedDomains object, and the loop
            // below adds one self-search per domain to it, so a single execution covers every
            // domain.
            IDirectorySearcherAggregator aggregator = (await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ManagedDomains))
                .As<IAggregateDirectorySearch>()
                .CreateAggregator(false);

            for (int i = 0; i < domains.Count; ++i)
            {
                var domain = domains[i];
                // FindSelf searches only the naming context root itself, so each reachable domain
                // adds at most one result.
                objectProvider.GetObjectFast(new DNDirectoryObjectKey(domain.DefaultNamingContext))
                    .FindSelf()
                    .AddToAggregator(aggregator);
            }

            try
            {
                IDirectorySearcher searcher = aggregator.GetResultSearcher();
                // Only "name" is requested, because a non-empty value for it is all the check
                // below needs to accept a domain.
                searcher.CreateObjectParameters = new CreateDirectoryObjectDtoParameters(new[] { "name" }, false);
                // The using declaration disposes the iterator when the try block exits, including
                // when GetAllAsync throws.
                using var iterator = searcher.Execute();
                var dtos = await iterator.GetAllAsync();

                var allowed = new List<string>(dtos.Length);
                foreach (var dto in dtos)
                {
                    // A result that lacks "name" or has no values is dropped. For example, if two
                    // of three domains return a name, the array holds two domain names.
                    if (dto.Properties.TryGetValue("name", out var values) && !values.IsNullOrEmpty())
                    {
                        allowed.Add(dto.DomainName);
                    }
                }

                return allowed.ToArray();
            }
            catch (DirectoryObjectNotFoundException)
            {
            }
            catch (InvalidDomainException)
            {
                // Ignore unavailable domains.
            }
            catch (DirectoryComException ex) when (ComHresult.GetErrorCode(ex.ErrorCode) == Win32Error.ERROR_DS_SERVER_DOWN)
            {
                // 8250 = The servers in this group could not be contacted (i.e. RODC).
            }

            // This point is reached only when the aggregated search threw one of the three caught
            // exceptions; any other exception propagates to the caller.
            return await GetAllowedDomainsSlow(domains);
        }
        
        /// <summary>
        /// Keeps the order of the input list and returns only the names of domains for which
        /// IsAllowed is true.
        /// </summary>
        private async Task<string[]> GetAllowedDomainsSlow(IReadOnlyList<ManagedDomainInfo> domains)
        {
            var result = new List<string>(domains.Count);
            foreach (var domain in domains)
            {
                if (await IsAllowed(domain))
                {
                    result.Add(domain.Name);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns false instead of throwing when the object is not found, the domain is invalid,
        /// the service is unavailable, or the server-down COM error occurs. Any other exception
        /// propagates out of Handle.
        /// </summary>
        private async Task<bool> IsAllowed(ManagedDomainInfo dto)
        {
            var key = new DNDirectoryObjectKey(dto.DefaultNamingContext);

            try
            {
                var name = await objectProvider.GetObjectFast(key).GetPropertyValueAsync<string>("name");
                return !string.IsNullOrEmpty(name);
            }
            catch (DirectoryObjectNotFoundException)
            {
            }
            catch (InvalidDomainException)
            {
                // Ignore an unavailable domain.
            }
            catch (ServiceUnavailableException)
            {
            }
            catch (DirectoryComException ex) when (ComHresult.GetErrorCode(ex.ErrorCode) == Win32Error.ERROR_DS_SERVER_DOWN)
            {
                // 8250 = The servers in this group could not be contacted (i.e. RODC).
            }

            return false;
        }
    }
}
