using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Directory;
using Div = Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.Api;

/// <summary>
/// Selects how the search scope is formed beyond the base object and criteria fields.
/// </summary>
public enum SearchDirectoryObjectsRequestScope
{
    // Use request fields to calculate the search scope
    Calculated,

    // Limit the search to user accounts enrolled in TOTP authentication
    TotpEnrolledAccounts,
}

public class SearchDirectoryObjectsRequest
    : IRequest<IList<Div.DirectoryObjectDto>>
{
    public DirectoryObjectKey BaseObject { get; set; }

    public bool OneLevel { get; set; }

    public CriteriaDto Criteria { get; set; }

    public DirectoryObjectFetchParametersClientData Select { get; set; }

    /// <summary>
    /// Zero or less means no limit; the search is then paged.
    /// </summary>
    public int SizeLimit { get; set; }

    /// <summary>
    /// Defaults to Calculated, so only callers that set TotpEnrolledAccounts get the enrollment
    /// filter.
    /// </summary>
    public SearchDirectoryObjectsRequestScope Scope { get; set; } = SearchDirectoryObjectsRequestScope.Calculated;
}
