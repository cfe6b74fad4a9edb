using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    /// <summary>
    /// Represents a request to search based on legacy parameters.
    /// </summary>
    public class SearchDirectoryObjectsLegacyRequest : IRequest<IList<DirectoryObjectDto>>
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
        /// Gets or sets the criteria string that defines object search filter.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the list of directory object properties to include to the search result.
        /// </summary>
        public CommaSeparatedStringCollection Properties { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether to include object photo thumbnail to search result.
        /// </summary>
        public bool ThumbnailPhoto { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of entries to include to the search results. 0 means no limit.
        /// </summary>
        public int SizeLimit { get; set; }
    }
}
