/*
 * Group types; Distribution is 0, so an unset value means Distribution.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryGroupType
    {
        Distribution = 0, 
        Security     = 1
    }
}
