using System;
using System.Text.Json.Serialization;
using MediatR;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    /// <summary>
    /// Criteria data item for GetCriteriaItemsDescriptions request
    /// </summary>
    public class CriteriaDataItem
    {
        /// <summary>
        /// Criteria item
        /// </summary>
        public CriteriaItemDtoBase CriteriaItem { get; set; }

        /// <summary>
        /// Object types
        /// </summary>
        public string[] ObjectTypes { get; set; }
    }

    /// <summary>
    /// Result of criteria validation and resolve.
    /// </summary>
    public class CriteriaResolveResult
    {
        /// <summary>
        /// Validated criteria.
        /// </summary>
        public CriteriaDto Criteria { get; set; }
        /// <summary>
        /// Warnings produced during resolve process.
        /// </summary>
        public string[] Warnings { get; set; }
    }
}
