using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Directory;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    /// <summary>
    /// Represents a request to search for directory object children.
    /// </summary>
    public class SearchDirectoryObjectsRequest : IRequest<IList<DirectoryObjectDto>>
    {
        /// <summary>
        /// Gets or sets the key of the directory object to search children.
        /// </summary>
        public DirectoryObjectKey BaseObject { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether to perform single level search or not.
        /// </summary>
        public bool OneLevel { get; set; }

        /// <summary>
        /// Gets or sets the search criteria to apply during search.
        /// </summary>
        public CriteriaDto Criteria { get; set; }

        /// <summary>
        /// Gets or sets the parameters to populate directory objects with.
        /// </summary>
        public DirectoryObjectFetchParametersClientData Select { get; set; }

        /// <summary>
        /// Gets or sets the search scope to apply during search.
        /// </summary>
        public SearchDirectoryObjectsRequestScope Scope { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of entries to include to the search results. 0 means no limit.
        /// </summary>
        public int SizeLimit { get; set; }
    }
}
