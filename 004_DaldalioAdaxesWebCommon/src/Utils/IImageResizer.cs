/*
 * Resizes an image given as bytes to a width and a height and returns the result as bytes.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IImageResizer
    {
        byte[] Resize(byte[] source, int width, int height);
    }
}
