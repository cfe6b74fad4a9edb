/*
 * Returns the domain of the current computer as a string.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IEnvironmentUtils
    {
        string GetCurrentComputerDomain();
    }
}
