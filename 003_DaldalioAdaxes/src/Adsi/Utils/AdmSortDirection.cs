/*
 * Sort direction with Ascending as 0, the enum's default value.
 */
namespace Daldalio.Adaxes.Adsi.Utils
{
    public enum AdmSortDirection
    {
        Ascending  = 0,
        Descending = 1
    }
}
