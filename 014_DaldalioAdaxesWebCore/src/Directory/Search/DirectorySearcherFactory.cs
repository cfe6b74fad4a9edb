/*
 * Creates directory searchers through a context that the injected delegate supplies on each call,
 * then attaches the caller's object-DTO creation parameters to the searcher. The overload without
 * a name forwards with a null object name. Both overloads throw ArgumentNullException for a null
 * scope or null parameters.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search;

[ServiceRegistration(typeof(IDirectorySearcherFactory))]
public class DirectorySearcherFactory : IDirectorySearcherFactory
{
    /// <summary>
    /// Invoked once per CreateSearcher call, not once at construction.
    /// </summary>
    private readonly Func<ICreateDirectorySearcherContext> contextCreator;

    public DirectorySearcherFactory(Func<ICreateDirectorySearcherContext> contextCreator)
    {
        ExceptionHelper.ThrowIfNull(contextCreator, nameof(contextCreator));
        this.contextCreator = contextCreator;
    }

    public IDirectorySearcher CreateSearcher(DirectorySearchScopeDto scope, CreateDirectoryObjectDtoParameters createObjectParams, IDirectorySearchSession session, CreateSearcherOptions options)
    {
        if (scope == null)
            throw new ArgumentNullException(nameof(scope));
        if (createObjectParams == null)
            throw new ArgumentNullException(nameof(createObjectParams));
        
        return CreateSearcher(scope, createObjectParams, objectName: null, session, options);
    }

    public IDirectorySearcher CreateSearcher(DirectorySearchScopeDto scope, CreateDirectoryObjectDtoParameters createObjectParams, string objectName, IDirectorySearchSession session, CreateSearcherOptions options)
    {
        if (scope == null)
            throw new ArgumentNullException(nameof(scope));
        if (createObjectParams == null)
            throw new ArgumentNullException(nameof(createObjectParams));

        var searcher = contextCreator().CreateSearcher(scope, objectName, session, options);
        // Set after creation, so the objects this searcher returns are built with the caller's
        // parameters.
        searcher.CreateObjectParameters = createObjectParams;
        return searcher;
    }
}
