/*
 * Lets a search value build its own filter text for a given property name.
 */
namespace Daldalio.Adaxes.Web.Search
{
    public interface ICustomSearchValue
    {
        string ToSearchFilter(string propertyName);
    }
}
