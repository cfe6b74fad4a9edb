using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Resizes the image.
	/// </summary>
	[ServiceRegistration(typeof(IImageResizer))]
	public class ImageResizer : IImageResizer
	{
		/// <summary>
		/// Resizes the provided image to the specified dimensions.
		/// </summary>
		/// <param name="source">Source image to resize.</param>
		/// <param name="width">New width.</param>
		/// <param name="height">New height.</param>
		/// <returns>A byte[] representation of the resized image. If any exception occurs it. Returns <see langword="null"/>.</returns>
		public byte[] Resize(byte[] source, int width, int height)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}

			if (width <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(width));
			}

			if (height <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(height));
			}
			
			try
			{
				using (MemoryStream ms = new MemoryStream(source))
				using (Image image = new Bitmap(ms))
				{
					// Small images are returned as the original bytes and format, not re-encoded
					// as PNG.
					if (image.Width <= width && image.Height <= height)
					{
						return source;
					}
					
					// Uses the smaller ratio so the image fits inside the box with its aspect
					// ratio kept; for 200x100 into 64x64 the scale is 0.32, giving 64x32.
					double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
					int scaleWidth = (int)(image.Width * scale);
					int scaleHeight = (int)(image.Height * scale);

					// Centres the image in the box; in the 64x32 case posY is 16, leaving
					// transparent bands above and below.
					int posX = (width - scaleWidth) / 2;
					int posY = (height - scaleHeight) / 2;

					Rectangle srcRect = new Rectangle(0, 0, image.Width, image.Height);
					Rectangle destRect = new Rectangle(posX, posY, scaleWidth, scaleHeight);

					// The output is always exactly width by height, even when the scaled image is
					// smaller.
					var result = new Bitmap(width, height);

					using (result)
					{
						Graphics graphic = Graphics.FromImage(result);

						using (graphic)
						{
							graphic.InterpolationMode = InterpolationMode.High;
							graphic.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);

							using (MemoryStream stream = new MemoryStream())
							{
								result.Save(stream, ImageFormat.Png);
								return stream.ToArray();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// Any failure, including bytes that are not an image, gives null instead of an
				// exception.
				return null;
			}
		}
	}
}
