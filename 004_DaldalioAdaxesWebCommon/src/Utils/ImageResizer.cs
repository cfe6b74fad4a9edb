/*
 * Shrinks an image to fit a width-by-height box, keeping its aspect ratio and centering it on a
 * canvas of exactly that size, encoded as PNG. Images already inside the box come back as the
 * original bytes, and any exception while decoding or drawing yields null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class ImageResizer : IImageResizer
    {
        public byte[] Resize(byte[] source, int width, int height)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }

            using (MemoryStream sourceStream = new MemoryStream(source))
            {
                try
                {
                    using (Image sourceImage = new Bitmap(sourceStream))
                    {
                        // Both sides must fit, so an image within the box is never enlarged and
                        // keeps its original encoding.
                        if (sourceImage.Width <= width && sourceImage.Height <= height)
                        {
                            return source;
                        }

                        // The smaller ratio makes the whole image fit. Example: 400x200 into
                        // 100x100 gives min(0.25, 0.5) = 0.25, so the drawn image is 100x50 at
                        // offset (0, 25).
                        double zoomLevel = Math.Min(
                            (double) width/sourceImage.Width,
                            (double) height/sourceImage.Height);

                        // The casts truncate, so a side can come out a pixel short of the box, and
                        // the centering offsets absorb the difference.
                        int resizedWidth = (int) (sourceImage.Width*zoomLevel);
                        int resizedHeight = (int) (sourceImage.Height*zoomLevel);
                        int resizedX = (width - resizedWidth)/2;
                        int resizedY = (height - resizedHeight)/2;
                        Rectangle sourceRectangle = new Rectangle(
                            0, 0,
                            sourceImage.Width, sourceImage.Height);
                        Rectangle destination = new Rectangle(
                            resizedX, resizedY,
                            resizedWidth, resizedHeight);
                        // The canvas always has the requested size, and pixels outside the
                        // destination rectangle are left as the new bitmap has them.
                        using (Image destinationImage = new Bitmap(width, height))
                        {
                            using (Graphics destinationGraphics = Graphics.FromImage(destinationImage))
                            {
                                destinationGraphics.InterpolationMode = InterpolationMode.High;
                                destinationGraphics.DrawImage(sourceImage, destination, sourceRectangle, GraphicsUnit.Pixel);
                                using (MemoryStream destinationStream = new MemoryStream())
                                {
                                    destinationImage.Save(destinationStream, System.Drawing.Imaging.ImageFormat.Png);
                                    return destinationStream.ToArray();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // The source image is invalid, return null.
                    return null;
                }
            }
        }
    }
}
