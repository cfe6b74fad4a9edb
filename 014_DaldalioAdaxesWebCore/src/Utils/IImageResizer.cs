/*
 * Resizes image bytes to a target width and height, returning new bytes.
 */
namespace Daldalio.Adaxes.Web.Core.Utils {
    public interface IImageResizer {
        byte[] Resize(byte[] source, int width, int height);
    }
}
