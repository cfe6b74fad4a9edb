/*
 * Exports approval requests to a report document, either one request or a queried set, depending
 * on which parameter type the operation was built with. PrepareColumns runs first and fixes the
 * column set, so that GetListItems can work out from it which properties to copy for each result.
 * A single request supplies its own searcher. A set comes from the well-known approval request
 * container, filtered by the client's query parameters. A single request, and any set exported to
 * a multitable document, gets a column list chosen by request state that replaces whatever columns
 * the client sent.
 */
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using ApprovalRequestState = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestState;
using ApprovalRequestQueryType = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestQueryType;

namespace Daldalio.Adaxes.Web.Core.Export
{
    [ServiceRegistration]
    public class ApprovalRequestsExportOperation : ExportOperation
    {
        /// <summary>
        /// Two constructors let dependency injection build the operation from either parameter
        /// type. The runtime type of Parameters then selects the path taken in both PrepareColumns
        /// and GetListItems.
        /// </summary>
        public ApprovalRequestsExportOperation(ApprovalRequestsExportOperationParams parameters,
                                               IDirectoryObjectProvider objectProvider,
                                               IDirectorySearcherFactory searcherFactory,
                                               ILocalizationContextInitializer localizationContextInitializer,
                                               IBlobPublisher blobPublisher) :
            base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
        {
        }

        public ApprovalRequestsExportOperation(ApprovalRequestExportOperationParams parameters,
                                               IDirectoryObjectProvider objectProvider,
                                               IDirectorySearcherFactory searcherFactory,
                                               ILocalizationContextInitializer localizationContextInitializer,
                                               IBlobPublisher blobPublisher) :
            base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
        {
        }

        protected override void PrepareColumns()
        {
            // The base runs first and fills in Name and Description when the client sent no
            // columns.
            base.PrepareColumns();

            // Sort and grouping are captured before Columns is replaced, so the state-based column
            // lists below keep the client's sort and group choices.
            var sortBy = Parameters.Columns?.SortBy;
            var groupBy = Parameters.Columns?.GroupBy;

            // Single-request path: the columns always come from the request's own state, whatever
            // document type was asked for.
            if (Parameters is ApprovalRequestExportOperationParams operationParams)
            {
                // adm-ApprovalState is read as an int and cast to the enum, so its numeric values
                // must line up with ApprovalRequestState. Passing true adds a status column as the
                // first column.
                var state = (ApprovalRequestState)operationParams.ApprovalRequest.GetPropertyValue<int>("adm-ApprovalState");
                Parameters.Columns = new ColumnsDto(GetMultitableVisibleColumns(state, true), sortBy, groupBy);
                return;
            }

            // Any parameters that are not the single-request type are treated as the set type;
            // some other ExportOperationParams subclass would throw InvalidCastException here,
            // which ExecuteAsync turns into an error result.
            var advancedOperationParams = (ApprovalRequestsExportOperationParams)Parameters;
            // The property pattern matches only an extended document with MultipleTables set; a
            // plain DocumentDto or a null Document falls through. Here the state comes from the
            // query rather than from an object, and no status column is added.
            if (Parameters.Document is DocumentExtendedDto { MultipleTables: true })
            {
                Parameters.Columns = new ColumnsDto(GetMultitableVisibleColumns(advancedOperationParams.QueryParams.RequestState, false), sortBy, groupBy);
                return;
            }

            if (Parameters.Columns != null)
            {
                return; // columns provided by client
            }

            if (advancedOperationParams.QueryParams.Type == ApprovalRequestQueryType.MyApprovals)
            {
                if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Approved)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalInitiator",
                        "adm-VirtualColumnApprovalApprovedBy", "adm-VirtualColumnApprovalDateApproved" },
                        new SortByDto("adm-VirtualColumnApprovalDateApproved", SortDirection.Desc), "adm-VirtualColumnApprovalDateApproved");
                }
                else if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Denied)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalInitiator",
                        "adm-VirtualColumnApprovalDeniedBy", "adm-VirtualColumnApprovalDateDenied" },
                        new SortByDto("adm-VirtualColumnApprovalDateDenied", SortDirection.Desc), "adm-VirtualColumnApprovalDateDenied");
                }
                else
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation",
                        "adm-VirtualColumnApprovalInitiator", "adm-ApprovalRequestCreationTime" },
                        new SortByDto("adm-ApprovalRequestCreationTime", SortDirection.Desc), "adm-ApprovalRequestCreationTime");
                }
            }
            else if (advancedOperationParams.QueryParams.Type == ApprovalRequestQueryType.MyRequests)
            {
                if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Approved)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalApprovedBy", "adm-VirtualColumnApprovalDateApproved" }, new SortByDto("adm-VirtualColumnApprovalDateApproved", SortDirection.Desc), "adm-VirtualColumnApprovalDateApproved");
                }
                else if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Denied)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalDeniedBy", "adm-VirtualColumnApprovalDateDenied" }, new SortByDto("adm-VirtualColumnApprovalDateDenied", SortDirection.Desc), "adm-VirtualColumnApprovalDateDenied");
                }
                else if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Cancelled)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalDateCancelled", "adm-DenialOrCancelingReason" }, new SortByDto("adm-VirtualColumnApprovalDateCancelled", SortDirection.Desc), "adm-VirtualColumnApprovalDateCancelled");
                }
                else
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-ApprovalRequestCreationTime" }, new SortByDto("adm-ApprovalRequestCreationTime", SortDirection.Desc), "adm-ApprovalRequestCreationTime");
                }
            }
            else
            {
                if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Approved)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalApprovedBy", "adm-VirtualColumnApprovalDateApproved" }, new SortByDto("adm-VirtualColumnApprovalDateApproved", SortDirection.Desc), "adm-VirtualColumnApprovalDateApproved");
                }
                else if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Denied)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalDeniedBy", "adm-VirtualColumnApprovalDateDenied" }, new SortByDto("adm-VirtualColumnApprovalDateDenied", SortDirection.Desc), "adm-VirtualColumnApprovalDateDenied");
                }
                else if (advancedOperationParams.QueryParams.RequestState == ApprovalRequestState.Cancelled)
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-VirtualColumnApprovalDateCancelled", "adm-DenialOrCancelingReason" }, new SortByDto("adm-VirtualColumnApprovalDateCancelled", SortDirection.Desc), "adm-VirtualColumnApprovalDateCancelled");
                }
                else
                {
                    Parameters.Columns = new ColumnsDto(new[] { "adm-VirtualColumnApprovalOperation", "adm-ApprovalRequestCreationTime" }, new SortByDto("adm-ApprovalRequestCreationTime", SortDirection.Desc), "adm-ApprovalRequestCreationTime");
                }
            }
        }

        /// <summary>
        /// Builds a searcher for the selected requests and starts it. The returned list items may
        /// still be generating; the base polling loop waits on them.
        /// </summary>
        protected override async Task<IListItems> GetListItems()
        {
            // Clearing the flag changes the caller's DocumentDto itself. The base copies it into
            // the report document with FromDto only after this method returns, so the description
            // is left out of that document. For example, a Content of ReportDescription plus other
            // flags keeps only the other flags.
            if (Parameters.Document is DocumentExtendedDto extendedDto)
            {
                // Extra description rows are generated in multitable document generator
                extendedDto.Content &= ~DocumentContent.ReportDescription;
            }

            IDirectorySearcher searcher;
            if (Parameters is ApprovalRequestExportOperationParams approvalRequestParams)
            {
                // The request object provides the searcher for its own result set.
                searcher = approvalRequestParams.ApprovalRequest.FindSelf();
            }
            else
            {
                var operationParams = (ApprovalRequestsExportOperationParams)Parameters;
                // The approval request container is fetched as a well-known directory object and
                // queried with the client's filters, such as query type and request state.
                var approvalRequestContainer = await ObjectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequests).ConfigureAwait(false);
                searcher = approvalRequestContainer.FindApprovalRequests(operationParams.QueryParams);
            }

            // New CreateObjectParameters replace any that were already on the searcher.
            // PropertiesToCopy is then filled from every visible, sort and group column, with
            // virtual columns expanded into the properties they load. This relies on Columns being
            // set, which the base guarantees by running PrepareColumns before this method.
            searcher.CreateObjectParameters = new CreateDirectoryObjectDtoParameters();
            searcher.CreateObjectParameters.PropertiesToCopy.UnionWith(GetPropertiesToFetch(GetAllColumns()));
            // Execute2 returns list items that can still be filling in the background. The base
            // checks Completed and GenerationException before it builds the document.
            var listItems = searcher.Execute2(100);
            return listItems;
        }

        /// <summary>
        /// Builds the column list for a given state: an optional status column, then creation time,
        /// initiator and operation, then columns specific to the state. For example, Denied with
        /// includeStatus true gives status, creation time, initiator, operation, denied by, date
        /// denied and reason, seven columns in all. A state other than Approved, Denied or
        /// Cancelled adds nothing after the first three or four columns.
        /// </summary>
        private string[] GetMultitableVisibleColumns(ApprovalRequestState state, bool includeStatus)
        {
            var visibleColumns = new List<string>();
            if (includeStatus) visibleColumns.Add("adm-VirtualColumnApprovalStatus");
            visibleColumns.AddRange(new[] { "adm-ApprovalRequestCreationTime", "adm-VirtualColumnApprovalInitiator", "adm-VirtualColumnApprovalOperation" });
            if (state == ApprovalRequestState.Approved)
            {
                visibleColumns.AddRange(new[] { "adm-VirtualColumnApprovalApprovedBy", "adm-VirtualColumnApprovalDateApproved", "adm-DenialOrCancelingReason" });
            }
            else if (state == ApprovalRequestState.Denied)
            {
                visibleColumns.AddRange(new[] { "adm-VirtualColumnApprovalDeniedBy", "adm-VirtualColumnApprovalDateDenied", "adm-DenialOrCancelingReason" });
            }
            else if (state == ApprovalRequestState.Cancelled)
            {
                // Cancelled has no actor column, only the date and the reason.
                visibleColumns.AddRange(new[] { "adm-VirtualColumnApprovalDateCancelled", "adm-DenialOrCancelingReason" });
            }
            return visibleColumns.ToArray();
        }
    }
}
