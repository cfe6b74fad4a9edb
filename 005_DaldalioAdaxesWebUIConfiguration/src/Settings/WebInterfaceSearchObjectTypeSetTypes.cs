/*
 * Three search kinds for object type sets; SimpleSearch is 0, the default.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    enum WebInterfaceSearchObjectTypeSetTypes
    {
        SimpleSearch,
        AlphabeticalSearch,
        QuickSearch
    }
}
