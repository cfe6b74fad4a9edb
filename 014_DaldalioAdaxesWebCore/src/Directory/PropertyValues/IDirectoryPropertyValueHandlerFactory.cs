/*
 * Builds a new property value handler, which can chain further handlers through Next.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    public interface IDirectoryPropertyValueHandlerFactory
    {
        IDirectoryPropertyValueHandler Create();
    }
}
