/*
 * Action on a broken session connection: disconnect it or terminate it.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public enum BrokenConnectionAction
    {
        Disconnect,
        Terminate,
    }
}
