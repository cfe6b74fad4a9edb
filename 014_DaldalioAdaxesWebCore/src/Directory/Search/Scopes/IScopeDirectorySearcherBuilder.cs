/*
 * Fluent builder: each setter returns the builder, so name, session and options chain before Build
 * creates the searcher.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public interface IScopeDirectorySearcherBuilder
    {
        IScopeDirectorySearcherBuilder SetObjectName(string name);
        IScopeDirectorySearcherBuilder SetSession(IDirectorySearchSession value);

        IScopeDirectorySearcherBuilder SetOptions(CreateSearcherOptions value);

        IDirectorySearcher Build();
    }
}
