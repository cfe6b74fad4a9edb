/*
 * Application modes, numbered explicitly: Default is 0 and RestApi is 1.
 */
namespace Daldalio.Adaxes.Web.Common
{
    public enum WebInterfaceApplicationMode
    {
        Default = 0,
        RestApi = 1,
    }
}
