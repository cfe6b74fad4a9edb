/*
 * Where reconnection is allowed from: any computer or only the original one.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public enum ReconnectionAction
    {
        AllowFromAnyComputer,
        AllowFromOriginalComputerOnly,
    }
}
