/*
 * Produces new GDI+ bitmaps from an existing image or from raw bytes. The caller owns and must
 * dispose each returned image, and a bitmap created here is disposed only when drawing fails.
 */
using GdiImage = System.Drawing.Image;
using GdiBitmap = System.Drawing.Bitmap;
using GdiPoint = System.Drawing.Point;
using GdiRectangle = System.Drawing.Rectangle;
using GdiGraphics = System.Drawing.Graphics;
using GdiGraphicsUnit = System.Drawing.GraphicsUnit;
using GdiImageFormat = System.Drawing.Imaging.ImageFormat;
using System.Drawing;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	static class ImageHelper
	{
		public static GdiImage ScaleImage(GdiImage sourceImage, int width, int height)
		{
			var dstRct = new GdiRectangle(0, 0, width, height);

			// Graphics.FromImage cannot draw onto indexed pixel formats, so indexed sources get a
			// 32bpp ARGB target while others keep their format. The image is stretched to width by
			// height without keeping its aspect ratio, so 100x50 drawn into 32x32 is squashed
			// horizontally.
			var res = new GdiBitmap(dstRct.Width, dstRct.Height,
				(sourceImage.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0
					? System.Drawing.Imaging.PixelFormat.Format32bppArgb
					: sourceImage.PixelFormat);

			try
			{
				using (var graph = GdiGraphics.FromImage(res))
				{
					var srcRct = new GdiRectangle(0, 0, sourceImage.Width, sourceImage.Height);
					graph.DrawImage(sourceImage, dstRct, srcRct, GdiGraphicsUnit.Pixel);
				}

				return res;
			}
			catch
			{
				res.Dispose(); // only in case of failure!
				throw;
			}
		}

		public static GdiImage GetImage(ref byte[] imageBinary)
		{
			if (imageBinary == null || imageBinary.Length <= 0)
			{
				return null;
			}

			using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imageBinary))
			using (GdiBitmap src = (GdiBitmap)GdiImage.FromStream(ms))
			{
				GdiBitmap bmp = null;

				try
				{
					// Copying into a fresh bitmap lets the stream and the decoded source be
					// disposed, because an image loaded with FromStream needs its stream kept
					// open.
					bmp = new GdiBitmap(src.Width, src.Height);

					using (var graphic = GdiGraphics.FromImage(bmp))
					{
						var pt = new GdiPoint(0, 0);
						var size = bmp.Size;
						var source = new Rectangle(pt, size);
						graphic.DrawImage(src, source);
					}

					return bmp;
				}
				catch
				{
					// on failure dispose any possibly created bitmap:
					if (bmp != null)
					{
						bmp.Dispose();
					}

					throw;
				}
			}
		}
	}
}
