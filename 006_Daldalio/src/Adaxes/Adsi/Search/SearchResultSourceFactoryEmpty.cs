/*
 * Factory whose basic source is always an EmptySearchResultSource, whatever the parameters say.
 * Validation and wrapping still come from the base class.
 */
namespace Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Adsi;

internal class SearchResultSourceFactoryEmpty : SearchResultSourceFactoryBase
{
  #region SearchResultSourceFactoryBase Overrides

  protected override ISearchResultSource CreateNonPipelinedSource(
    SearchParameters searchParameters,
    ClientContext clientContext)
  {
    return new EmptySearchResultSource(clientContext);
  }

  #endregion
}
