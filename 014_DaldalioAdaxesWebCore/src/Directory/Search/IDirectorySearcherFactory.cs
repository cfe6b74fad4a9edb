/*
 * Builds searchers for a search scope, using the parameters for creating result objects, with an
 * optional session and options.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;


namespace Daldalio.Adaxes.Web.Core.Directory.Search;

public interface IDirectorySearcherFactory
{
    IDirectorySearcher CreateSearcher(
        DirectorySearchScopeDto scope,
        CreateDirectoryObjectDtoParameters createObjectParams,
        IDirectorySearchSession session = null,
        CreateSearcherOptions options = CreateSearcherOptions.None);

    /// <summary>
    /// Same as the first overload but also takes an object name; session defaults to null and
    /// options to None.
    /// </summary>
    IDirectorySearcher CreateSearcher(
        DirectorySearchScopeDto scope,
        CreateDirectoryObjectDtoParameters createObjectParams,
        string objectName,
        IDirectorySearchSession session = null,
        CreateSearcherOptions options = CreateSearcherOptions.None);
}
