/*
 * MediatR handler for two mailbox database queries: a list of databases, and a single database
 * looked up by GUID. For the list, the handler either asks the directory storage object for the
 * databases of the requested objects, or walks the chosen managed domains. Per forest it takes the
 * first listed domain that is operating and has on-premises Exchange, and gathers databases from
 * each Exchange server found under that domain's settings container. Every result is converted
 * with ToDatabaseDto, and lookup failures on the single path surface as ItemNotFoundException.
 */
#region Using Directives

using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Directory;

#endregion

#region

using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Collections.Generic;
using System;
using Daldalio.Adaxes.Ldap;
using MediatR;
using System.Threading.Tasks;
using System.Threading;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

#endregion

[ServiceRegistration(typeof(IRequestHandler<GetMailboxDatabasesRequest, IList<MailboxDatabaseDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetMailboxDatabaseRequest, MailboxDatabaseDto>))]
public class GetMailboxDatabaseRequestsHandler : IRequestHandler<GetMailboxDatabasesRequest, IList<MailboxDatabaseDto>>, IRequestHandler<GetMailboxDatabaseRequest, MailboxDatabaseDto>
{
    private IDirectoryObjectProvider objectProvider;
    private IManagedDomainsUtils managedDomains;

    public GetMailboxDatabaseRequestsHandler(IDirectoryObjectProvider objectProvider, IManagedDomainsUtils managedDomains)
    {
        this.objectProvider = objectProvider;
        this.managedDomains = managedDomains;
    }

    public async Task<IList<MailboxDatabaseDto>> Handle(GetMailboxDatabasesRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        
        // When explicit objects are given, Domains is ignored and no managed domain is visited.
        if (!request.DirectoryObjects.IsNullOrEmpty())
        {
            var directoryStorage = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.DirectoryStorage);
            var databases = directoryStorage.As<IExchangeMailboxDatabaseQueries>().GetMailboxDatabases(request.DirectoryObjects);
            // Array.ConvertAll returns an array, which satisfies the IList return type.
            return Array.ConvertAll(databases, db => db.ToDatabaseDto());
        }

        IList<ManagedDomainDto> domains;

        // When no domains are named, the managed domains of the ADSI directory type are used.
        if (request.Domains.IsNullOrEmpty())
        {
            domains = managedDomains.GetDomains(DirectoryTypes.Adsi, true);
        }
        else
        {
            domains = managedDomains.GetDomains(request.Domains);
        }

        var databasesList = new List<MailboxDatabaseDto>();

        var managedDomainsContainerDN = new DN(objectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ManagedDomains));

        // Forest names compare case-insensitively, so "Corp.local" and "corp.local" count as one
        // forest.
        var processedForests = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // The order of the conditions matters: processedForests.Add runs only after the status and
        // Exchange checks pass, so a skipped domain does not use up its forest. For example, if
        // the first domain of a forest is not operating, a later operating domain in that forest
        // is still processed.
        foreach (var domain in domains)
        {
            //  we only take domains whose status is normal and Exchange is on, one per forest
            if (domain.Status == ManagedDomainStatusType.Operating &&
                (domain.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.AVAILABLE_EXCHANGE_ORGTYPE_ON_PREM) != 0 &&
                processedForests.Add(domain.ForestName))
            {
                //  path: <ManagedDomains>/dc=<DomainName>
                var managedDomainsContainerDomainSettingsDN = new DN(managedDomainsContainerDN);
                managedDomainsContainerDomainSettingsDN.AddLeaf(new Rdn("dc", domain.Name));

                var managedDomainContainer = await objectProvider.GetObjectAsync<IDirectoryObject>(new DNDirectoryObjectKey(managedDomainsContainerDomainSettingsDN));
                var exchangeServers = managedDomainContainer.As<IManagedDomainExchangeOps>().FindAvailableExchangeServers();

                foreach (var server in exchangeServers)
                {
                    // Databases are appended in server order, and this loop does not de-duplicate
                    // them.
                    var databases = server.GetMailboxDatabases();

                    databasesList.AddRange(
                      Array.ConvertAll(databases, db => db.ToDatabaseDto())
                    );
                }
            }
        }

        return databasesList;
    }

    public async Task<MailboxDatabaseDto> Handle(GetMailboxDatabaseRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // Both the not-found case and the inappropriate-object case become the same
        // ItemNotFoundException, so a GUID that points at a non-database object looks to the
        // caller like a missing one.
        try
        {
            var database = await objectProvider.GetObjectAsync<IExchangeStorageDatabase>(new GuidDirectoryObjectKey(request.Id));
            return database.ToDatabaseDto();
        }
        catch (DirectoryObjectNotFoundException)
        {
            throw new ItemNotFoundException(Strings.ObjectNotExist);
        }
        catch (InappropriateDirectoryObjectException)
        {
            throw new ItemNotFoundException(Strings.ObjectNotExist);
        }
    }
}
