/*
 * Wraps the container of approval requests and answers lookups and searches over its child
 * requests. A single request is found by GUID with a child search and then loaded by its
 * distinguished name. Listing uses a query interface on the native object when it has one.
 * Otherwise it builds a directory search criteria from the same parameters, with an access check
 * and filters tied to the signed-in user. Both paths turn a named period into a date range through
 * GetDateRange.
 */
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using ApprovalRequestQueryType = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestQueryType;
using ApprovalRequestState = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestState;
using IApprovalRequestQueries = Daldalio.Adaxes.ApprovalRequests.IApprovalRequestQueries;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.ApprovalRequests;

[ServiceRegistration(typeof(IApprovalRequestContainer))]
public class ApprovalRequestContainer : DirectoryObject<IAdmApprovalRequestContainer>, IApprovalRequestContainer, IDirectoryObject
{
	/// <summary>
	/// Supplies the ranges for named periods in GetDateRange.
	/// </summary>
	private readonly IDateRangeUtils dateRange;

	/// <summary>
	/// Identifies the caller for the administrator check and the user-based filters in
	/// BuildCriteria.
	/// </summary>
	private readonly IAuthenticatedUserInfoProvider authUserProvider;

	public ApprovalRequestContainer(IAdmTop adaptee, AdmTopAdapterContext context, IDateRangeUtils dateRange, IAuthenticatedUserInfoProvider authUserProvider)
		: base(adaptee, context)
	{
		this.dateRange = dateRange;
		this.authUserProvider = authUserProvider;
	}

	public IApprovalRequest GetApprovalRequest(Guid id)
	{
		// Looks for a child whose GUID equals id and whose class is adm-ApprovalRequest; no match
		// raises ItemNotFoundException, otherwise the first hit's DN is used to load the full
		// request object.
		IDirectorySearcher directorySearcher = FindChildObject(false);
		directorySearcher.Criteria = Criteria.Create(new Guid[1] { id }, "adm-ApprovalRequest");
		Daldalio.Adaxes.Adsi.Search.AdmSearchResult[] searchResults = directorySearcher.ExecuteAsSearchResults();
		if (searchResults.Length == 0)
		{
			throw new ItemNotFoundException(Strings.ApprovalRequestNotFound);
		}
		DNDirectoryObjectKey key = new DNDirectoryObjectKey(new Daldalio.Adaxes.Ldap.DN(searchResults[0].AdsPath.DN));
		return base.Context.DirectoryObjectProvider.GetObject<IApprovalRequest>(key);
	}

	public IDirectorySearcher FindApprovalRequests(ApprovalRequestQueryParamsDto parameters)
	{
		ExceptionHelper.ThrowIfNull(parameters, "parameters");
		// Null here means the native object lacks the query interface, which selects the
		// criteria-based search below.
		IApprovalRequestQueries approvalRequestQueries = GetAdapteeAs<IApprovalRequestQueries>(null, true);
		if (approvalRequestQueries == null)
		{
			IDirectorySearcher directorySearcher = FindChildObject(false);
			directorySearcher.Criteria = BuildCriteria(parameters);
			// Results of this search are fetched in pages of 500.
			directorySearcher.PageSize = 500;
			return directorySearcher;
		}
		DateRangeDto dateRange = GetDateRange(parameters);
		// The enum casts go by numeric value, so the web and native query type and state enums
		// must keep the same numbers; with no period both dates stay null.
		ApprovalRequestQueryParams queryParams = new ApprovalRequestQueryParams
		{
			Type = (Daldalio.Adaxes.ApprovalRequests.ApprovalRequestQueryType)parameters.Type,
			RequestState = (Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests.ApprovalRequestState)parameters.RequestState,
			Initiator = parameters.Initiator,
			ProcessedBy = parameters.ProcessedBy,
			StartDateUtc = dateRange?.From,
			EndDateUtc = dateRange?.To
		};
		return base.Context.SearcherCreator(approvalRequestQueries.FindApprovalRequests(queryParams));
	}

	public Criteria BuildCriteria(ApprovalRequestQueryParamsDto parameters)
	{
		ExceptionHelper.ThrowIfNull(parameters, "parameters");
		AuthenticatedUserAccountInfo authenticatedUserAccountInfo = authUserProvider.GetAuthUserInfo();
		// Listing all requests is refused with UnauthorizedAccessException for anyone who is not a
		// service administrator, before any criteria is built.
		if (parameters.Type == ApprovalRequestQueryType.AllRequests && !authenticatedUserAccountInfo.IsServiceAdministrator)
		{
			throw new UnauthorizedAccessException();
		}
		// Every condition added below is joined with And, so each filter narrows the result
		// further.
		CompoundCriteriaItem compoundCriteriaItem = new CompoundCriteriaItem
		{
			LogicalOperator = LogicalOperator.And
		};
		if (parameters.Type == ApprovalRequestQueryType.MyRequests)
		{
			// Without the caller's object GUID there is nothing to match the requestor against, so
			// a void criteria is returned and none of the later filters are applied.
			if (!authenticatedUserAccountInfo.ObjectGuid.HasValue)
			{
				return Criteria.CreateVoid();
			}
			compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-ApprovalRequestorGuid", authenticatedUserAccountInfo.ObjectGuid.Value));
		}
		else if (parameters.Type == ApprovalRequestQueryType.MyApprovals)
		{
			if (!authenticatedUserAccountInfo.ObjectGuid.HasValue)
			{
				return Criteria.CreateVoid();
			}
			// Pending requests are matched by current approvers; finished ones by whoever processed
			// them.
			if (parameters.RequestState == ApprovalRequestState.Pending)
			{
				compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-ApproversGuidStamped", authenticatedUserAccountInfo.ObjectGuid.Value));
			}
			else
			{
				compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-ProcessedByGuid", authenticatedUserAccountInfo.ObjectGuid.Value));
			}
		}
		// The state filter applies to every query type and uses the numeric value of RequestState.
		compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-ApprovalState", (int)parameters.RequestState));
		DateRangeDto dateRange = GetDateRange(parameters);
		if (dateRange != null)
		{
			// The range is half-open: creation time must be at or after From and strictly before
			// To.
			compoundCriteriaItem.Add(new SimpleCriteriaItem
			{
				Property = "adm-ApprovalRequestCreationTime",
				Operator = "ge",
				Values = { dateRange.From }
			});
			compoundCriteriaItem.Add(new SimpleCriteriaItem
			{
				Property = "adm-ApprovalRequestCreationTime",
				Operator = "lt",
				Values = { dateRange.To }
			});
		}
		// Initiator and ProcessedBy are added on top of, not instead of, any type-based condition
		// on the same property.
		if (parameters.Initiator.HasValue)
		{
			compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-ApprovalRequestorGuid", parameters.Initiator.Value));
		}
		if (parameters.ProcessedBy.HasValue)
		{
			compoundCriteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-ProcessedByGuid", parameters.ProcessedBy.Value));
		}
		return new Criteria(compoundCriteriaItem, "adm-ApprovalRequest");
	}

	/// <summary>
	/// Returns null when no period is given, or when the period is not one of the listed values,
	/// meaning no date filter. DateRange passes through the caller's range, which may itself be
	/// null.
	/// </summary>
	private DateRangeDto GetDateRange(ApprovalRequestQueryParamsDto parameters)
	{
		DateRangeDto result = null;
		if (parameters.Period.HasValue)
		{
			switch (parameters.Period)
			{
			case ApprovalRequestTimePeriod.Today:
				result = dateRange.GetToday();
				break;
			case ApprovalRequestTimePeriod.Yesterday:
				result = dateRange.GetYesterday();
				break;
			case ApprovalRequestTimePeriod.ThisWeek:
				result = dateRange.GetThisWeek();
				break;
			case ApprovalRequestTimePeriod.LastWeek:
				result = dateRange.GetLastWeek();
				break;
			case ApprovalRequestTimePeriod.LastMonth:
				result = dateRange.GetLastMonth();
				break;
			case ApprovalRequestTimePeriod.Last30Days:
				result = dateRange.GetLastDays(30);
				break;
			case ApprovalRequestTimePeriod.DateRange:
				result = parameters.DateRange;
				break;
			}
		}
		return result;
	}
}
