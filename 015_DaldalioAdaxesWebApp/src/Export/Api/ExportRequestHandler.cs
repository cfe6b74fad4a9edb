/*
 * Turns an export request into a running export operation for the chosen kind of data: the
 * application root, one directory object, a search, a report, the basket, approval requests, a
 * personal list, scheduled reports or a list-view selection. Handle checks that export is allowed
 * and dispatches on the request's data type. Each branch builds an operation-params object,
 * usually a search scope plus columns, with columns falling back to a configured grid's defaults
 * for many branches. ExportCore then creates the operation in a scope that outlives the HTTP
 * request, ties its cleanup and cancellation to that scope, and hands it to the operation
 * executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Search.Dto;
using Daldalio.Adaxes.Web.App.Export.Dto;
using Daldalio.Adaxes.Web.App.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Export.Api
{
    [ServiceRegistration(typeof(IRequestHandler<ExportRequest, OperationResult>))]
    public class ExportRequestHandler : IRequestHandler<ExportRequest, OperationResult>
    {
        private readonly IDirectoryObjectRequestHandlerContext context;
        private readonly IManagedDomainsUtils managedDomains;
        private readonly ICrossRequestScopeFactory scopeFactory;
        /// <summary>
        /// Captured per request and passed to the cross-request scope factory so the operation's
        /// scope can be created from this request's state.
        /// </summary>
        private readonly HttpRequestState requestState;
        private readonly IDirectoryOperationExecutor operationExecutor;
        private readonly IAppConfigurationUtils configUtils;
        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IAppConfigurationRestrictor configRestrictor;
        private readonly IListViewDataSourceProvider dataSourceProvider;

        public ExportRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IManagedDomainsUtils managedDomains,
            ICrossRequestScopeFactory scopeFactory,
            HttpRequestState requestState,
            IDirectoryOperationExecutor operationExecutor,
            IAppConfigurationUtils configUtils,
            IDirectoryObjectProvider objectProvider,
            IAppConfigurationRestrictor configRestrictor,
            IListViewDataSourceProvider dataSourceProvider)
        {
            this.context = context;
            this.managedDomains = managedDomains;
            this.scopeFactory = scopeFactory;
            this.requestState = requestState;
            this.operationExecutor = operationExecutor;
            this.configUtils = configUtils;
            this.objectProvider = objectProvider;
            this.configRestrictor = configRestrictor;
            this.dataSourceProvider = dataSourceProvider;
        }

        /// <summary>
        /// Every branch except the root, basket and scheduled-reports ones casts request.Data to
        /// the DTO subtype that matches request.Data.Type, so Type and the concrete Data class must
        /// agree.
        /// </summary>
        public Task<OperationResult> Handle(ExportRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            // The host-level export restriction is checked before the data type is looked at, so a
            // disallowed export fails the same way for every type.
            if (!context.HostAppRestrictions.Export.IsAllowed)
            {
                throw ErrorUtils.CreateActionNotAllowedException();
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
                // Any ExportDataType value not listed here, including values added to the enum
                // later, is rejected as an invalid request.
                default:
                    throw new InvalidRequestException();
            }
        }

        /// <summary>
        /// Exports the top-level objects of the managed LDAP domains; only Columns, Document and
        /// Title are read from the request, and Columns is passed through without a configured
        /// default.
        /// </summary>
        private Task<OperationResult> ExportRootData(ExportRequest request, CancellationToken cancellationToken)
        {
            var domains = this.managedDomains.GetDomains(DirectoryTypes.LDAP, true);
            var scope = new AggregateScopeDto
            {
                InnerScopes = domains.Select(x =>
                {
                    // Each domain contributes one scope rooted at its default naming context with
                    // depth OnlyObject, so each domain yields its root object rather than that
                    // object's children; with two managed domains the aggregate holds two scopes.
                    var childObjectsScope = new ChildObjectsScopeDto
                    {
                        BaseObject = new DNDirectoryObjectKey(x.DefaultNamingContext),
                        Depth = ChildObjectsScopeDepth.OnlyObject
                    };

                    return childObjectsScope;
                }).ToArray()
            };

            return ExportCore<SearchExportOperationParams, SearchExportOperation>(
                new SearchExportOperationParams
                {
                    Columns = request.Columns,
                    Document = request.Document,
                    Title = request.Title,
                    SearchScope = scope
                }, cancellationToken);
        }

        /// <summary>
        /// Chooses what to export from the object's class: some backend classes get a list of
        /// related objects, containers get their children, and anything else gets just the object
        /// itself.
        /// </summary>
        private async Task<OperationResult> ExportDirectoryObjectData(ExportRequest request, CancellationToken cancellationToken)
        {
            var exportData = (DirectoryObjectExportDataDto)request.Data;
            var @object = await this.objectProvider.GetObjectAsync(exportData.ObjectId);
            // Read permission is checked on the fetched object before anything about it is
            // exported, and before its class selects a branch.
            this.context.ThrowIfCanNotBeRead(@object);

            var objectClass = @object.Class;
            if (@object.IsBackendObject)
            {
                // Class names are matched case-insensitively against fixed names; each of these
                // branches returns, so later checks run only when the earlier names did not match.
                if (StringComparer.OrdinalIgnoreCase.Equals("adm-ApprovalRequest", objectClass))
                {
                    // The already-loaded object is passed as the single approval request to
                    // export, with the request's Columns used as given.
                    var approvalRequestOperationParams = new ApprovalRequestExportOperationParams
                    {
                        Columns = request.Columns,
                        Document = request.Document,
                        ApprovalRequest = @object,
                        Title = request.Title
                    };
                    return await this.ExportCore<ApprovalRequestExportOperationParams, ApprovalRequestsExportOperation>(
                        approvalRequestOperationParams, cancellationToken).ConfigureAwait(false);
                }

                // A business unit exports its members rather than itself, identified by the same
                // key the object was loaded with.
                if (StringComparer.OrdinalIgnoreCase.Equals("adm-BusinessUnit", objectClass))
                {
                    return await this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                        new SearchExportOperationParams
                        {
                            Title = request.Title,
                            SearchScope = new BusinessUnitMembersScopeDto
                            {
                                BusinessUnit = exportData.ObjectId
                            },
                            Document = request.Document,
                            Columns = request.Columns
                                ?? this.configUtils.GetColumns(GridViewComponent.BusinessUnitsMemberList)
                        },
                        cancellationToken);
                }

                if (StringComparer.OrdinalIgnoreCase.Equals("container", objectClass))
                {
                    // Two child scopes are combined: the first selects children of type container,
                    // the second children whose adm-SearchAttrObjectType is not container, so
                    // child containers form their own scope ahead of all other children.
                    var scope = new AggregateScopeDto
                    {
                        InnerScopes = new DirectorySearchScopeDto[] {
                            CreateChildObjectsScope(
                                exportData.ObjectId,
                                new Criteria().AddType("container")),
                            CreateChildObjectsScope(
                                exportData.ObjectId,
                                new Criteria(
                                    SimpleCriteriaItem.CreateNotEqual(
                                        "adm-SearchAttrObjectType",
                                        "container"),
                                    "*"))
                        }
                    };

                    return await this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                        new SearchExportOperationParams
                        {
                            Title = request.Title,
                            SearchScope = scope,
                            Document = request.Document,
                            Columns = request.Columns
                                ?? this.configUtils.GetColumns(GridViewComponent.OrgUnitList)
                        },
                        cancellationToken);
                }

                // For any other backend object only the object itself is exported; when the
                // document supports extended options it is switched to multiple tables and the
                // Attributes flag is cleared, leaving the other content flags as they were.
                if (request.Document is DocumentExtendedDto docEx)
                {
                    docEx.MultipleTables = true;
                    // Clears only the Attributes bit: a Content of Attributes plus some other flag
                    // becomes just that other flag, and a Content without Attributes is unchanged.
                    docEx.Content &= ~DocumentContent.Attributes;
                }

                return await this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                    new SearchExportOperationParams
                    {
                        Title = request.Title,
                        SearchScope = CreateSelfObjectScope(
                            exportData.ObjectId),
                        Document = request.Document,
                        Columns = request.Columns
                    },
                    cancellationToken);
            }

            // Directory objects whose class is one of the configured container types export their
            // children, split into child containers and other browsable objects.
            var containerTypes = this.configUtils.GetContainerObjectTypes();
            if (containerTypes.Contains(objectClass))
            {
                var allBrowsableTypes = this.configUtils.GetBrowsingObjectTypes();
                // Child types are the browsable types that are not container types; for example,
                // with containers {organizationalUnit, container} and browsable
                // {organizationalUnit, user, group} this yields {user, group}.
                var childObjectTypes = allBrowsableTypes.Where(x => !containerTypes.Contains(x)).ToArray();

                // Holds at most two scopes, container children first and then other browsable
                // children, which keeps that order in the aggregate.
                var innerScopes = new List<DirectorySearchScopeDto>(2);
                if (containerTypes.Count > 0)
                {
                    innerScopes.Add(CreateChildObjectsScope(
                        exportData.ObjectId,
                        new Criteria().AddTypes(containerTypes)));
                }

                if (childObjectTypes.Length > 0)
                {
                    innerScopes.Add(CreateChildObjectsScope(
                        exportData.ObjectId,
                        new Criteria().AddTypes(childObjectTypes)));
                }

                // Collapses the collected scopes: none becomes a children scope built on
                // Criteria.CreateVoid(), one is used directly, and two are wrapped in an
                // aggregate.
                DirectorySearchScopeDto scope;
                if (innerScopes.Count == 0)
                {
                    scope = new ChildObjectsScopeDto
                    {
                        BaseObject = exportData.ObjectId,
                        Criteria = Criteria.CreateVoid().ToDto(),
                        Depth = ChildObjectsScopeDepth.OnlyChildren
                    };
                }
                else if (innerScopes.Count == 1)
                {
                    scope = innerScopes[0];
                }
                else
                {
                    scope = new AggregateScopeDto
                    {
                        InnerScopes = innerScopes.ToArray()
                    };
                }

                return await this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                    new SearchExportOperationParams
                    {
                        Columns = request.Columns ?? this.configUtils.GetColumns(GridViewComponent.OrgUnitList),
                        Document = request.Document,
                        Title = request.Title,
                        SearchScope = scope
                    }, cancellationToken);
            }

            // Same handling as for backend objects of other classes: the object alone is exported,
            // and an extended document gets multiple tables without the Attributes content.
            if (request.Document is DocumentExtendedDto docEx2)
            {
                docEx2.MultipleTables = true;
                docEx2.Content &= ~DocumentContent.Attributes;
            }

            return await this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                new SearchExportOperationParams
                {
                    Columns = request.Columns,
                    Document = request.Document,
                    Title = request.Title,
                    SearchScope = CreateSelfObjectScope(
                        exportData.ObjectId)
                },
                cancellationToken);
        }

        /// <summary>
        /// The scope comes from the client's search data unchanged; only the columns fall back to
        /// the search grid's configuration.
        /// </summary>
        private Task<OperationResult> ExportSearchData(ExportRequest request, CancellationToken cancellationToken)
        {
            var searchExportData = (SearchExportDataDto)request.Data;
            return this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                new SearchExportOperationParams
                {
                    Columns = request.Columns
                        ?? this.configUtils.GetColumns(GridViewComponent.Search),
                    Document = request.Document,
                    Title = request.Title,
                    SearchScope = searchExportData.Scope
                }, cancellationToken);
        }

        /// <summary>
        /// BasketScopeDto is created without any settings, so nothing from request.Data is used and
        /// the basket contents are resolved by that scope.
        /// </summary>
        private Task<OperationResult> ExportBasketData(ExportRequest request, CancellationToken cancellationToken)
        {
            return this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                new SearchExportOperationParams
                {
                    Columns = request.Columns
                        ?? this.configUtils.GetColumns(GridViewComponent.Basket),
                    Document = request.Document,
                    Title = request.Title,
                    SearchScope = new BasketScopeDto()
                }, cancellationToken);
        }

        /// <summary>
        /// Report generation permission is checked for the specific report id before any operation
        /// is created, and a denied report is rejected with the same exception as a disallowed
        /// export.
        /// </summary>
        private Task<OperationResult> ExportReportData(ExportRequest request, CancellationToken cancellationToken)
        {
            var reportExportData = (ReportExportDataDto)request.Data;
            if (!this.configRestrictor.ReportsSettings.IsReportGenerationAllowed(reportExportData.ReportId))
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }

            var options = new ReportExportOperationParams
            {
                Title = request.Title,
                Columns = request.Columns
                    ?? this.configUtils.GetColumns(GridViewComponent.ReportResult),
                Document = request.Document,
                ReportId = reportExportData.ReportId,
                ReportArguments = reportExportData.ReportArgs
            };

            return this.ExportCore<ReportExportOperationParams, ReportExportOperation>(
                options,
                cancellationToken);
        }

        /// <summary>
        /// Fails when approvals are disabled in the configuration, before request.Data is cast or
        /// read.
        /// </summary>
        private Task<OperationResult> ExportApprovalRequestsData(ExportRequest request, CancellationToken cancellationToken)
        {
            if (!this.configRestrictor.ApprovalsEnabled)
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }

            var requestsExportData = (ApprovalRequestsExportDataDto)request.Data;
            // Unlike most branches, no default column set is applied, so null Columns reach the
            // operation as null.
            var options = new ApprovalRequestsExportOperationParams
            {
                Columns = request.Columns,
                Document = request.Document,
                QueryParams = requestsExportData.Params,
                Title = request.Title
            };

            return this.ExportCore<ApprovalRequestsExportOperationParams, ApprovalRequestsExportOperation>(
                options,
                cancellationToken);
        }

        /// <summary>
        /// Each list type selects its own scope and its own default column set; explicit request
        /// columns are kept for every list type.
        /// </summary>
        private Task<OperationResult> ExportMyListData(ExportRequest request, CancellationToken cancellationToken)
        {
            var reqType = (MyListExportDataDto)request.Data;
            DirectorySearchScopeDto scope;
            ColumnsDto columns = request.Columns;
            switch (reqType.ListType)
            {
                case MyListType.ManagedObjects:
                    scope = new MyManagedObjectsScopeDto();
                    if (columns == null)
                    {
                        columns = configUtils.GetColumns(GridViewComponent.ManagedObjectsList);
                    }

                    break;
                case MyListType.Department:
                    scope = new MyDepartmentScopeDto();
                    if (columns == null)
                    {
                        columns = configUtils.GetColumns(GridViewComponent.DepartmentMembersList);
                    }

                    break;
                case MyListType.Team:
                    scope = new MyTeamScopeDto();
                    if (columns == null)
                    {
                        columns = configUtils.GetColumns(GridViewComponent.TeamMembersList);
                    }

                    break;
                // List types other than the three handled are rejected rather than exported with a
                // guessed scope.
                default:
                    throw new InvalidRequestException();
            }

            return this.ExportCore<SearchExportOperationParams, SearchExportOperation>(
                new SearchExportOperationParams
                {
                    Columns = columns,
                    Document = request.Document,
                    Title = request.Title,
                    SearchScope = scope
                },
                cancellationToken);
        }

        /// <summary>
        /// Uses the base params type with no scope or other data, because request.Data carries
        /// nothing for this export type.
        /// </summary>
        private Task<OperationResult> ExportScheduledReportsData(ExportRequest request, CancellationToken cancellationToken)
        {
            return this.ExportCore<ExportOperationParams, ScheduledReportsExportOperation>(
                new ExportOperationParams
                {
                    Columns = request.Columns,
                    Document = request.Document,
                    Title = request.Title
                },
                cancellationToken);
        }

        /// <summary>
        /// The list view's data source, looked up by the id in the request, builds the operation
        /// params itself from title, columns and document.
        /// </summary>
        private Task<OperationResult> ExportSelectionData(ExportRequest request, CancellationToken cancellationToken)
        {
            var selectionExportData = (SelectionExportDataDto)request.Data;

            var dataSource = this.dataSourceProvider.Get(selectionExportData.DataSourceId);

            var options = dataSource.GetExportSelectionParams(
                request.Title,
                request.Columns,
                request.Document);

            return this.ExportCore<ListViewExportOperationParams, ListViewExportOperation>(
                options,
                cancellationToken);
        }

        /// <summary>
        /// Builds the operation in a cross-request lifetime scope so it can keep running after this
        /// request ends, then runs it. The factory delegate resolved inside that scope creates the
        /// TOperation from the supplied params.
        /// </summary>
        private async Task<OperationResult> ExportCore<TParams, TOperation>(
            TParams operationParams,
            CancellationToken cancellationToken)
            where TOperation : ExportOperation
        {
            // The scope factory receives a callback that resolves a Func<TParams, TOperation> and
            // calls it with operationParams, so the operation and its dependencies are created
            // inside the new scope.
            ILifetimeScope lifetimeScope = await scopeFactory.CreateCrossRequestScope<TOperation>(
                requestState, x => Task.FromResult(x.Resolve<Func<TParams, TOperation>>()(operationParams)))
                .ConfigureAwait(false);
            TOperation operation;
            try
            {
                // The created operation is read back from the CrossRequestDataHolder registered in
                // the scope.
                operation = lifetimeScope.Resolve<CrossRequestDataHolder<TOperation>>().Instance;
                // Ownership of the lifetime scope passes to the operation here: its cleanup
                // function disposes the scope, tying the scope's lifetime to the operation.
                operation.SetCleanupFn(lifetimeScope.Dispose);
            }
            catch
            {
                // If resolving the holder or setting cleanup throws, the operation never took
                // ownership, so the scope is disposed here before the exception is rethrown.
                lifetimeScope.Dispose();
                throw;
            }

            // Cancelling the incoming token calls Cancel on the operation, letting a client
            // cancellation stop the export.
            cancellationToken.Register(operation.Cancel);
            // The executor's result is returned as the handler's OperationResult.
            return await operationExecutor.ExecuteOperationAsync(operation).ConfigureAwait(false);
        }

        /// <summary>
        /// Scope over the base object's children filtered by the given criteria; the criteria are
        /// converted to their DTO form here.
        /// </summary>
        private static ChildObjectsScopeDto CreateChildObjectsScope(DirectoryObjectKey objId, Criteria criteria)
        {
            return new ChildObjectsScopeDto
            {
                BaseObject = objId,
                Criteria = criteria.ToDto(),
                Depth = ChildObjectsScopeDepth.OnlyChildren
            };
        }
        /// <summary>
        /// Scope with depth OnlyObject and no criteria, which selects only the base object itself.
        /// </summary>
        private static ChildObjectsScopeDto CreateSelfObjectScope(DirectoryObjectKey objId)
        {
            return new ChildObjectsScopeDto
            {
                BaseObject = objId,
                Depth = ChildObjectsScopeDepth.OnlyObject
            };
        }
    }
}
