/*
 * Names the search kinds: simple, quick and alphabetical.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
    public enum SearchType
    {
        Simple,
        Quick,
        Alphabetical,
    }
}
