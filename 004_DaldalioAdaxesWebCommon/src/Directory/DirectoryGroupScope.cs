/*
 * Group scopes with fixed values; Local is 0, the default.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryGroupScope
    {
        Local = 0,  
        Global = 1, 
        Universal = 2, 
    }
}
