/*
 * Handles an export request in four steps. It checks that export is allowed, picks a branch by the
 * request's data type, turns the request into export operation parameters, and runs the matching
 * export operation through the shared operation executor. Most branches describe the objects to
 * export as a directory search scope and run a search export. Reports, approval requests,
 * scheduled reports and list-view selections use their own parameter and operation types. Every
 * branch passes the request's columns, document settings and title through unchanged. For a single
 * directory object, the object's class decides the scope: container-like objects export their
 * direct children, other objects export just themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Criteria = Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Export.Api
{
    /// <summary>
    /// Registered as the MediatR handler for ExportRequest, so sending that request through the
    /// mediator reaches this class.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<ExportRequest, OperationResult>))]
    public class ExportRequestHandler : IRequestHandler<ExportRequest, OperationResult>
    {
        /// <summary>
        /// Supplies the host app settings, the directory object provider, the read check and the
        /// operation executor used by the branches.
        /// </summary>
        private readonly IDirectoryObjectRequestHandlerContext context;
        private readonly IManagedDomainsUtils managedDomains;
        private readonly IConfigurationUtils configUtils;
        private readonly IListViewDataSourceProvider dataSourceProvider;

        public ExportRequestHandler(
            IDirectoryObjectRequestHandlerContext context, IManagedDomainsUtils managedDomains, IConfigurationUtils configUtils,
            IListViewDataSourceProvider dataSourceProvider)
        {
            this.context = context;
            this.managedDomains = managedDomains;
            this.configUtils = configUtils;
            this.dataSourceProvider = dataSourceProvider;
        }

        /// <summary>
        /// Each branch casts request.Data to the DTO for its type, so Data's runtime type must
        /// agree with Data.Type or the cast throws InvalidCastException.
        /// </summary>
        public Task<OperationResult> Handle(ExportRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // The global export switch is checked before any branch, so no data is touched when
            // export is off.
            if (!context.HostAppOperationsSettings.Export.IsAllowed)
            {
                throw new ActionNotAllowedException();
            }

            switch (request.Data.Type)
            {
                case ExportDataType.Root:
                    return ExportRootData(request, cancellationToken);
                case ExportDataType.DirectoryObject:
                    return ExportDirectoryObjectData(request, cancellationToken);
                case ExportDataType.Search:
                    return ExportSearchData(request, cancellationToken);
                case ExportDataType.Report:
                    return ExportReportData(request, cancellationToken);
                case ExportDataType.Basket:
                    return ExportBasketData(request, cancellationToken);
                case ExportDataType.ApprovalRequests:
                    return ExportApprovalRequestsData(request, cancellationToken);
                case ExportDataType.MyList:
                    return ExportMyListData(request, cancellationToken);
                case ExportDataType.ScheduledReports:
                    return ExportScheduledReportsData(request, cancellationToken);
                case ExportDataType.Selection:
                    return ExportSelectionData(request, cancellationToken);
                default:
                    // Unknown data types are rejected as invalid requests.
                    throw new InvalidRequestException();
            }
        }

        /// <summary>
        /// Exports the default naming context object of each on-premises managed domain. Each
        /// domain gets one base-object scope, and all of them are combined in one aggregate scope.
        /// For two managed domains the aggregate holds two inner scopes, each covering only that
        /// domain's root object.
        /// </summary>
        private Task<OperationResult> ExportRootData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            IReadOnlyList<ManagedDomainInfo> managedDomainInfos = managedDomains.GetDomains(DirectoryTypes.OnPremise, true);
            var searchScope = new AggregateScopeDto
            {
                InnerScopes = managedDomainInfos.Select(x =>
                {
                    string domainNamingContextName = x.DefaultNamingContext;
                    return new ChildObjectsScopeDto
                    {
                        BaseObject = new DNDirectoryObjectKey(domainNamingContextName),
                        Depth = ChildObjectsScopeDepth.BaseObject
                    };
                }).ToArray()
            };
            var exportParams = new SearchExportOperationParams
            {
                Columns = request.Columns,
                Document = request.Document,
                Title = request.Title,
                SearchScope = searchScope,
            };

            return ExportCore<SearchExportOperationParams, SearchExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// Loads the object, checks that the caller may read it, then chooses the scope by whether
        /// the object is a backend object and by its class.
        /// </summary>
        private async Task<OperationResult> ExportDirectoryObjectData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            var exportData = (ExportDataDirectoryObjectDto)request.Data;

            IDirectoryObject directoryObject = await context.DirectoryObjectProvider.GetObjectAsync(exportData.ObjectId);
            // The read check runs before any scope is built, so an unreadable object never reaches
            // an export operation.
            context.ThrowIfCanNotBeRead(directoryObject);

            string @class = directoryObject.Class;

            // Backend classes are compared case-insensitively. Approval requests get their own
            // export operation, business units export their members, containers export their
            // children, and any other backend object exports itself.
            if (directoryObject.IsBackendObject)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals("adm-ApprovalRequest", @class))
                {
                    var exportParams = new ApprovalRequestExportOperationParams
                    {
                        Columns = request.Columns,
                        Document = request.Document,
                        ApprovalRequest = directoryObject,
                        Title = request.Title,
                    };

                    return await ExportCore<ApprovalRequestExportOperationParams, ApprovalRequestsExportOperation>(exportParams, cancellationToken).ConfigureAwait(false);
                }
                if (StringComparer.OrdinalIgnoreCase.Equals("adm-BusinessUnit", @class))
                {
                    return await ExportCore<SearchExportOperationParams, SearchExportOperation>(
                        new SearchExportOperationParams
                        {
                            Title = request.Title,
                            SearchScope = new BusinessUnitMembersScopeDto { BusinessUnit = exportData.ObjectId },
                            Document = request.Document,
                            Columns = request.Columns,
                        },
                        cancellationToken);
                }

                if (StringComparer.OrdinalIgnoreCase.Equals("container", @class))
                {
                    // Two one-level scopes under the container. One selects child containers. The
                    // other selects children whose adm-SearchAttrObjectType is not container, so
                    // no child falls into both.
                    var containerScope = new AggregateScopeDto
                    {
                        InnerScopes = new DirectorySearchScopeDto[]
                        {
                            CreateChildObjectsScope(exportData.ObjectId,
                                new Criteria.Criteria()
                                    .AddType("container")),
                            CreateChildObjectsScope(exportData.ObjectId,
                                new Criteria.Criteria(Criteria.SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrObjectType", "container"), "*"))
                        }
                    };

                    return await ExportCore<SearchExportOperationParams, SearchExportOperation>(
                        new SearchExportOperationParams
                        {
                            Title = request.Title,
                            SearchScope = containerScope,
                            Document = request.Document,
                            Columns = request.Columns,
                        },
                        cancellationToken);
                }

                // Only for the self-object export: the extended document is switched to multiple
                // tables, and the object-type grouping flag is cleared. The AND-NOT leaves the
                // other content flags as they were. This changes the request's own document
                // object.
                if (request.Document is DocumentExtendedDto documentEx)
                {
                    documentEx.MultipleTables = true;
                    documentEx.Content &= ~DocumentContent.ObjectTypeGroups;
                }

                return await ExportCore<SearchExportOperationParams, SearchExportOperation>(
                    new SearchExportOperationParams
                    {
                        Title = request.Title,
                        SearchScope = CreateSelfObjectScope(exportData.ObjectId),
                        Document = request.Document,
                        Columns = request.Columns,
                    }, cancellationToken);
            }

            // For regular directory objects, the class is looked up in the configured container
            // types. A match exports the object's children; anything else exports the object
            // itself.
            HashSet<string> containerObjectTypes = configUtils.GetContainerObjectTypes();
            ColumnsDto columns = request.Columns;
            DirectorySearchScopeDto searchScope;
            if (containerObjectTypes.Contains(@class))
            {
                if (containerObjectTypes.Count == 0)
                {
                    searchScope = new ChildObjectsScopeDto
                    {
                        BaseObject = exportData.ObjectId,
                        Depth = ChildObjectsScopeDepth.OneLevel,
                        Criteria = new Criteria.Criteria().ToDto()
                    };
                }
                else
                {
                    // Selects direct children whose type is one of the configured container types.
                    Criteria.Criteria containerObjectTypesCriteria = new Criteria.Criteria().AddTypes(containerObjectTypes);

                    // Builds a second objectClass criterion from the same container types, with
                    // the ne operator and the values joined by Or.
                    Criteria.Criteria customTypeCriteria =
                        new Criteria.Criteria(
                            new Criteria.SimpleCriteriaItem()
                                .SetProperty("objectClass")
                                .SetComparisonOperator("ne")
                                .SetValueLogicalOperator(Criteria.LogicalOperator.Or)
                                .AddValues(containerObjectTypes),
                            "*");

                    // Example: with container types {organizationalUnit, container} and an
                    // organizationalUnit selected, the aggregate holds two one-level scopes under
                    // that unit, one for each criterion above.
                    searchScope = new AggregateScopeDto
                    {
                        InnerScopes = new DirectorySearchScopeDto[]
                        {
                            CreateChildObjectsScope(exportData.ObjectId, containerObjectTypesCriteria),
                            CreateChildObjectsScope(exportData.ObjectId, customTypeCriteria)
                        }
                    };
                }
            }
            else
            {
                // Same document adjustment as for backend objects that export themselves.
                if (request.Document is DocumentExtendedDto documentExFolder)
                {
                    documentExFolder.MultipleTables = true;
                    documentExFolder.Content &= ~DocumentContent.ObjectTypeGroups;
                }

                searchScope = CreateSelfObjectScope(exportData.ObjectId);
            }

            var operationParams = new SearchExportOperationParams
            {
                Columns = columns,
                Document = request.Document,
                Title = request.Title,
                SearchScope = searchScope
            };

            return await ExportCore<SearchExportOperationParams, SearchExportOperation>(operationParams, cancellationToken);
        }

        /// <summary>
        /// Exports exactly the search scope sent by the client, without further checks here.
        /// </summary>
        private Task<OperationResult> ExportSearchData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            var exportData = (ExportDataSearchDto)request.Data;
            var exportParams = new SearchExportOperationParams
            {
                Columns = request.Columns,
                Document = request.Document,
                Title = request.Title,
                SearchScope = exportData.Scope
            };

            return ExportCore<SearchExportOperationParams, SearchExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// The basket scope takes no data from the request.
        /// </summary>
        private Task<OperationResult> ExportBasketData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            var exportParams = new SearchExportOperationParams
            {
                Columns = request.Columns,
                Document = request.Document,
                Title = request.Title,
                SearchScope = new BasketScopeDto()
            };

            return ExportCore<SearchExportOperationParams, SearchExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// Report generation is checked per report ID in the host app settings before any
        /// parameters are built. The report arguments are passed on unchanged.
        /// </summary>
        private Task<OperationResult> ExportReportData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            var requestData = (ExportDataReportDto)request.Data;

            if (!context.HostAppOperationsSettings.ReportsSettings.IsReportGenerationAllowed(requestData.ReportId))
            {
                throw new ActionNotAllowedException();
            }

            var exportParams = new ReportExportOperationParams
            {
                Title = request.Title,
                Columns = request.Columns,
                Document = request.Document,
                ReportId = requestData.ReportId,
                ReportArguments = requestData.ReportArgs,
            };

            return ExportCore<ReportExportOperationParams, ReportExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// Approval export is refused when approvals are disabled. This check runs before request
        /// data is cast.
        /// </summary>
        private Task<OperationResult> ExportApprovalRequestsData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            if (!context.HostAppOperationsSettings.ApprovalsEnabled)
            {
                throw new ActionNotAllowedException();
            }

            var requestData = (ExportDataApprovalRequestsDto)request.Data;

            var exportParams = new ApprovalRequestsExportOperationParams
            {
                Columns = request.Columns,
                Document = request.Document,
                QueryParams = requestData.Params,
                Title = request.Title
            };

            return ExportCore<ApprovalRequestsExportOperationParams, ApprovalRequestsExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// Maps the list type to a scope for the caller's managed objects, department or team. Any
        /// other list type is rejected before an export runs.
        /// </summary>
        private Task<OperationResult> ExportMyListData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            var exportData = (ExportDataMyListDto)request.Data;

            DirectorySearchScopeDto searchScope;
            ColumnsDto columns = request.Columns;

            switch (exportData.ListType)
            {
                case MyListType.ManagedObjects:
                    searchScope = new MyManagedObjectsScopeDto();
                    break;
                case MyListType.Department:
                    searchScope = new MyDepartmentScopeDto();
                    break;
                case MyListType.Team:
                    searchScope = new MyTeamScopeDto();
                    break;
                default:
                    throw new InvalidRequestException();
            }

            var exportParams = new SearchExportOperationParams
            {
                Columns = columns,
                Document = request.Document,
                Title = request.Title,
                SearchScope = searchScope
            };

            return ExportCore<SearchExportOperationParams, SearchExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// Scheduled reports take only the common export parameters, with no scope or query.
        /// </summary>
        private Task<OperationResult> ExportScheduledReportsData(
            ExportRequest request, CancellationToken cancellationToken)
        {
            var exportParams = new ExportOperationParams
            {
                Columns = request.Columns,
                Document = request.Document,
                Title = request.Title
            };

            return ExportCore<ExportOperationParams, ScheduledReportsExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// Looks up the list-view data source by the ID in the request and lets it build the export
        /// parameters from title, columns and document.
        /// </summary>
        private Task<OperationResult> ExportSelectionData(ExportRequest request, CancellationToken cancellationToken)
        {
            var exportData = (ExportDataSelectionDto)request.Data;

            ListViewExportOperationParams exportParams = dataSourceProvider.Get(exportData.DataSourceId).GetExportSelectionParams(request.Title, request.Columns, request.Document);

            return ExportCore<ListViewExportOperationParams, ListViewExportOperation>(exportParams, cancellationToken);
        }

        /// <summary>
        /// The single path to the operation executor. Each caller pairs TParams with its operation
        /// type, and TOperation is limited to export operations.
        /// </summary>
        private async Task<OperationResult> ExportCore<TParams, TOperation>(TParams operationParams, CancellationToken cancellationToken) where TOperation : ExportOperation
        {
            return await context.OperationExecutor.ExecuteOperationAsync<TParams, TOperation>(operationParams, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// One-level scope: the direct children of objId that match the criteria.
        /// </summary>
        private static ChildObjectsScopeDto CreateChildObjectsScope(DirectoryObjectKey objId, Criteria.Criteria criteria)
        {
            return new ChildObjectsScopeDto
            {
                BaseObject = objId,
                Depth = ChildObjectsScopeDepth.OneLevel,
                Criteria = criteria.ToDto()
            };
        }

        /// <summary>
        /// Base-object scope: only objId itself, with no children and no criteria.
        /// </summary>
        private static ChildObjectsScopeDto CreateSelfObjectScope(DirectoryObjectKey objId)
        {
            return new ChildObjectsScopeDto
            {
                BaseObject = objId,
                Depth = ChildObjectsScopeDepth.BaseObject
            };
        }
    }
}
