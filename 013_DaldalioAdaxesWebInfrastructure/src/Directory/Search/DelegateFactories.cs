using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Search
{
    /// <summary>
    /// Constructor for IDirectorySearchResultIterator.
    /// </summary>
    /// <param name="adaptee">The underlying IAdmSearchResultIterator.</param>
    /// <param name="createObjectParams">The parameters used for constructing IDirectoryObject instances.</param>
    /// <param name="resultModifiers">IDirectorySearchResultModifier instances injected into the created DirectorySearchResultIterator.</param>
    public delegate IDirectorySearchResultIterator DirectorySearchResultIteratorCreator(
        Daldalio.Adaxes.Adsi.Search.IAdmSearchResultIterator adaptee,
        CreateDirectoryObjectDtoParameters? createObjectParams,
        IEnumerable<IDirectorySearchResultModifier>? resultModifiers);

    /// <summary>
    /// Constructor for IDirectorySearcherAggregator.
    /// </summary>
    /// <param name="adaptee">The underlying IAdmDirectorySearchAggregator.</param>
    public delegate IDirectorySearcherAggregator DirectorySearcherAggregatorCreator(
        IAdmDirectorySearchAggregator adaptee);

    /// <summary>
    /// Constructor for IDirectorySearcher.
    /// </summary>
    /// <param name="adaptee">The underlying IAdmDirectorySearcher.</param>
    public delegate IDirectorySearcher DirectorySearcherCreator(
        Daldalio.Adaxes.Adsi.Search.IAdmDirectorySearcher adaptee);
}
