/*
 * Serves a PNG captcha over HTTP. ProcessRequest reads the captcha settings from the web interface
 * configuration, or a default element when none is set, and applies them to a CaptchaImage. It
 * then picks random text from that image's character set, stores the text in session state under
 * CaptchaTextSessionKey and writes the rendered image to the response. CaptchaImage draws on a
 * bitmap twice the target size, in this order: glyphs, sine-wave warps, noise curves and dots. It
 * then scales the result down to smooth it. Configure must run before CharSet and CapthaLength are
 * read, and Text must be set before GenerateImage.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.SessionState;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// IRequiresSessionState gives the handler writable session state, which ProcessRequest needs
	/// to store the expected text.
	/// </summary>
	public class CaptchaHandler : IHttpHandler, IRequiresSessionState
	{
		/// <summary>
		/// Session key holding the text of the captcha served most recently in this session; each
		/// request overwrites the previous value.
		/// </summary>
		public const string CaptchaTextSessionKey = "AdaxesCaptchaTextKey";

		public void ProcessRequest(HttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			context.Response.Clear();
			context.Response.ContentType = "image/png";
            CaptchaImage captchaImage = new CaptchaImage();
            CaptchaConfigurationElement captchaConfigElement = WebInterfaceSection.ReadOnlyInstance.CaptchaConfiguration;
            // Configure rejects null, so a fresh element with its own defaults stands in when the
            // configuration has no captcha element.
            if (captchaConfigElement == null)
            {
                captchaConfigElement = new CaptchaConfigurationElement();
            }
            captchaImage.Configure(captchaConfigElement);
			// Configure has already replaced the character set and length, so the text follows
			// configuration rather than the constructor defaults.
			string captchaText = GetRandomString(captchaImage.CharSet, captchaImage.CapthaLength);
			captchaImage.Text = captchaText;
			// The text is stored before the image is drawn, so the session holds the expected
			// answer even if drawing fails afterwards.
			context.Session[CaptchaTextSessionKey] = captchaText;
			captchaImage.GenerateImage(context.Response.OutputStream, ImageFormat.Png);
			// Stops further processing of the request once the image bytes are written.
			context.Response.End();
		}

		/// <summary>
		/// Returns true, so ASP.NET may reuse one instance for many requests; the handler has no
		/// instance fields, and each request builds its own CaptchaImage.
		/// </summary>
		public bool IsReusable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Builds captchaLenght characters; for each one it draws four bytes from a cryptographic
		/// generator, reads them as an unsigned integer and takes the remainder by chars.Length as
		/// the index. Example: with the default 30-character set, a value of 65 gives index 5, the
		/// letter 'f'. A length of zero or less yields an empty string, and an empty chars throws
		/// DivideByZeroException at the remainder.
		/// </summary>
		private static string GetRandomString(string chars, int captchaLenght)
		{
			var builder = new StringBuilder();
			using (var random = new RNGCryptoServiceProvider())
			{
				byte[] buffer = new byte[4];
				for (int i = 0; i < captchaLenght; i++)
				{
					random.GetBytes(buffer);
					int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
					string str = chars.Substring(index, 1);
					builder.Append(str);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Holds the rendering settings and the text to draw. The constructor sets defaults,
		/// Configure may replace them, and GenerateImage reads them all.
		/// </summary>
		public class CaptchaImage
		{
            /// <summary>
            /// Factor applied to the working bitmap, font sizes and wave amplitudes before the
            /// final downscale; a 300x70 captcha is drawn on a 600x140 bitmap.
            /// </summary>
            private const int SmoothScale = 2;
            
            /// <summary>
            /// Per-glyph layout in working-bitmap pixels: FillText places each glyph paddingTop
            /// plus a random shift in [-10, 10) from the top, then advances the left edge by 36 to
            /// 49 pixels.
            /// </summary>
            private const int maxVerticalShift = 10;
            private const int paddingTop = 10;
            private const int minHorizontalShift = 36;
            private const int maxHorizontalShift = 50;
            /// <summary>
            /// WaveVertical uses this as the number of half sine periods spanning the image width.
            /// </summary>
            private const int verticalWaveCount = 3;
            private const int horizontalWaveCount = 2;
            /// <summary>
            /// Pen width of the curves drawn by AddLines, in working-bitmap pixels.
            /// </summary>
            private const float noiseLineWidth = 4f;
            /// <summary>
            /// Fully transparent: with alpha 0, GenerateImage skips the background fill and
            /// WaveImage clears the canvas before redrawing.
            /// </summary>
            private static readonly Color DefaultBackgroundColor = Color.FromArgb(0, 0, 0, 0);
            private static readonly Color DefaultNoiseColor = Color.FromArgb(236, 238, 242);
            private static readonly Color DefaultForegroundColor = Color.DimGray;
			/// <summary>
			/// One non-cryptographic generator for all layout randomness: glyph positions and
			/// sizes, distortion, wave phases, curves and dots.
			/// </summary>
			private readonly Random random = new Random(DateTime.Now.GetHashCode());

			// base values
			private string text;
			private string charSet;
			private int capthaLength;
			private int width;
			private int height;
			private Color backgroundColor;
			private int minFontSize;
			private int maxFontSize;
			private FontStyle fontStyle;
			private FontFamily fontFamily;
			private Color fontColor;
			private int noiseLinesCount;
			private Color noiseLinesColor;
			private NoiseLevel noiseLevel;
			private FontDistortionLevel fontDistortionLevel;
			private Color noiseColor;
			private int verticalWaveAmplitude;
			private int horizontalWaveAmplitude;

			/// <summary>
			/// Defaults used when Configure is not called: a 300x70 image and six characters from a
			/// set that leaves out i, j, l, o, 0 and 1. The font is 30 to 50 points, sans-serif and
			/// dim gray, with five noise curves, medium dot noise, no glyph distortion and wave
			/// amplitudes of 10 and 5.
			/// </summary>
			public CaptchaImage()
			{
				width = 300;
				height = 70;
				charSet = "abcdefghkmnpqrstuvwxyz23456789";
				capthaLength = 6;
				minFontSize = 30;
				maxFontSize = 50;
				backgroundColor = DefaultBackgroundColor;
				fontStyle = FontStyle.Regular;
				fontFamily = FontFamily.GenericSansSerif;
				fontColor = DefaultForegroundColor;
				noiseLinesCount = 5;
				noiseLinesColor = DefaultForegroundColor;
                noiseLevel = NoiseLevel.Medium;
				fontDistortionLevel = FontDistortionLevel.None;
				noiseColor = DefaultNoiseColor;
				verticalWaveAmplitude = 10;
				horizontalWaveAmplitude = 5;
			}

			public string CharSet
			{
				get
				{
					return charSet;
				}
			}

			public int CapthaLength
			{
				get
				{
					return capthaLength;
				}
			}

			/// <summary>
			/// Write-only; FillText loops over the stored value, so it must be set before
			/// GenerateImage, because a null text makes that foreach throw.
			/// </summary>
			public string Text
			{
				set
				{
					text = value;
				}
			}

			/// <summary>
			/// Copies every setting from the element and overwrites all constructor defaults except
			/// the text; the values are not range-checked here.
			/// </summary>
			public void Configure(CaptchaConfigurationElement configElement)
			{
				if (configElement == null)
				{
					throw new ArgumentNullException("configElement");
				}
				width = configElement.CaptchaWidth;
				height = configElement.CaptchaHeight;
				minFontSize = configElement.MinFontSize;
				maxFontSize = configElement.MaxFontSize;
				charSet = configElement.CharSet;
				capthaLength = configElement.CaptchaLength;
				noiseLinesCount = configElement.NoiseLinesCount;
				// An unknown family name falls back to the generic sans-serif family instead of
				// failing.
				fontFamily = GetFontFamily(configElement.FontFamilyName);
				fontStyle = configElement.FontStyle;
				verticalWaveAmplitude = configElement.VerticalWaveAmplitude;
				horizontalWaveAmplitude = configElement.HorizontalWaveAmplitude;
				noiseLevel = configElement.NoiseLevel;
				fontDistortionLevel = configElement.FontDistortionLevel;
				backgroundColor = configElement.BackgroundColor;
				fontColor = configElement.FontColor;
				noiseLinesColor = configElement.NoiseLinesColor;
				noiseColor = configElement.NoiseColor;
			}
            
			/// <summary>
			/// Draws in a fixed order on the enlarged bitmap: optional background, glyphs, waves,
			/// curves, then dots, so the curves and dots are not warped by the waves. The result is
			/// then drawn into a width by height bitmap, encoded in imageFormat and copied to
			/// stream.
			/// </summary>
			public void GenerateImage(Stream stream, ImageFormat imageFormat)
			{
				if (stream == null)
				{
					throw new ArgumentNullException("stream");
				}

				if (imageFormat == null)
				{
					throw new ArgumentNullException("imageFormat");
				}

				// For anti-aliasing we render captcha image in bigger size (twice bigger than original captcha size)
				// and then scales it back to original size
				using (Bitmap bitmapContext = new Bitmap(width * SmoothScale, height * SmoothScale, PixelFormat.Format32bppPArgb))
				{
					Rectangle resultRectangle = new Rectangle(0, 0, bitmapContext.Width, bitmapContext.Height);
					using (Graphics graphics = Graphics.FromImage(bitmapContext))
					{
						graphics.CompositingQuality = CompositingQuality.HighQuality;
						graphics.SmoothingMode = SmoothingMode.AntiAlias;
						// A transparent background is left unfilled, which keeps the image's
						// alpha.
						if (backgroundColor.A > 0)
						{
							using (var backbrush = new SolidBrush(backgroundColor))
							{
								graphics.FillRectangle(backbrush, resultRectangle);
							}
						}
						FillText(graphics);

						WaveImage(bitmapContext, graphics);

						AddLines(graphics, resultRectangle);

						AddNoise(graphics, resultRectangle);
					}

					using (var result = new Bitmap(width, height, PixelFormat.Format32bppPArgb))
					{
						using (Graphics graphics = Graphics.FromImage(result))
						{
							Rectangle rect = new Rectangle(0, 0, width, height);
							// Drawing the whole enlarged rectangle into the target rectangle
							// performs the 2:1 downscale that smooths edges.
							graphics.DrawImage(bitmapContext, rect, resultRectangle, GraphicsUnit.Pixel);
							// The image is encoded fully into memory, then copied to the output in
							// one write.
							using (MemoryStream memoryStream = new MemoryStream())
							{
								result.Save(memoryStream, imageFormat);
								memoryStream.WriteTo(stream);
							}
						}
					}
				}
			}

            private FontFamily GetFontFamily(string fontFamilyString)
            {
                try
                {
                    return new FontFamily(fontFamilyString);
                }
                catch (ArgumentException)
                {
                    return FontFamily.GenericSansSerif;
                }
            }

			/// <summary>
			/// Draws each character of text as its own path, centred in a size by size square. The
			/// left edge starts at 60 and moves right by a random step, and the font size is random
			/// in [minFontSize*2, maxFontSize*2). Example: with the defaults, size is min(600, 140)
			/// = 140 and font sizes run from 60 to 99.
			/// </summary>
			private void FillText(Graphics graphics)
			{
				// we need at least the height of the image for letters
				int left = 60;
				int size = Math.Min(width * SmoothScale, height * SmoothScale);

				foreach (char t in text)
				{
					// draw text char by char, with random vertical shifts
					int top = random.Next(-maxVerticalShift, maxVerticalShift) + paddingTop;
					Rectangle r = new Rectangle(left, top, size, size);

					using (var gp = new GraphicsPath())
					{
						using (var format = new StringFormat())
						{
							format.Alignment = StringAlignment.Center;
							format.LineAlignment = StringAlignment.Center;
							// AddString takes the style as an integer, hence the cast.
							gp.AddString(t.ToString(), fontFamily, (int)fontStyle, random.Next(minFontSize * SmoothScale, maxFontSize * SmoothScale), r, format);
							using (var br = new SolidBrush(fontColor))
							{
								// Distortion runs on this glyph's path before it is filled, so it
								// moves only this glyph's outline points.
								DistortText(gp);
								graphics.FillPath(br, gp);
							}
						}
					}

					// shift left to draw next char
					left += random.Next(minHorizontalShift, maxHorizontalShift);
				}
			}

			/// <summary>
			/// Moves every path point right and down by a random 0 to offset-1 pixels, where offset
			/// is 8, 5 or 3 for High, Medium and Low; any other level leaves the path untouched.
			/// The path is then reset and rebuilt from the shifted points with their original point
			/// types, so curve segments and subpath boundaries keep their meaning.
			/// </summary>
			private void DistortText(GraphicsPath graphicsPath)
			{
				int loPixelsOffset;
				switch (fontDistortionLevel)
				{
					case FontDistortionLevel.High:
						loPixelsOffset = 8;
						break;
					case FontDistortionLevel.Medium:
						loPixelsOffset = 5;
						break;
					case FontDistortionLevel.Low:
						loPixelsOffset = 3;
						break;
					default:
						return;
				}

				PathData pathData = graphicsPath.PathData;
				for (int i = 0; i < pathData.Points.Length; i++)
				{
					PointF live = pathData.Points[i];
					pathData.Points[i] = new PointF(live.X + random.Next(loPixelsOffset), live.Y + random.Next(loPixelsOffset));
				}
				graphicsPath.Reset();
				graphicsPath.AddPath(new GraphicsPath(pathData.Points, pathData.Types), false);
			}

			/// <summary>
			/// Applies the horizontal wave, then the vertical one; a non-positive amplitude skips
			/// that pass. Each pass redraws the bitmap onto itself strip by strip. With a
			/// background fill, the new strips cover the old ones. On a transparent canvas the old
			/// content would show through, so the canvas is cleared and a clone serves as the
			/// source.
			/// </summary>
			private void WaveImage(Bitmap image, Graphics graphics)
			{
				if (horizontalWaveAmplitude > 0)
				{
					// horizontal sine waves
					if (backgroundColor.A > 0)
					{
						WaveHorizontal(image, graphics);
					}
					else
					{
						using (Bitmap imageCopy = (Bitmap)image.Clone())
						{
							graphics.Clear(Color.Transparent);
							WaveHorizontal(imageCopy, graphics);
						}
					}
				}
				if (verticalWaveAmplitude > 0)
				{
					// vertical sine wave
					if (backgroundColor.A > 0)
					{
						WaveVertical(image, graphics);
					}
					else
					{
						using (Bitmap imageCopy = (Bitmap)image.Clone())
						{
							graphics.Clear(Color.Transparent);
							WaveVertical(imageCopy, graphics);
						}
					}
				}
			}

			/// <summary>
			/// Shifts each row sideways by sin(angle) times horizontalWaveAmplitude*2. The angle
			/// starts at a random value in [0, π) and grows by 2π/height per row, so the height
			/// spans one full period. Example: the default amplitude of 5 gives shifts between -10
			/// and 10 pixels.
			/// </summary>
			private void WaveHorizontal(Bitmap image, Graphics graphics)
			{
				double sizeCoefficient = (2 * Math.PI) / image.Height;

                // random initial angle
				double angle = random.NextDouble() * Math.PI;

				for (int lineNumber = 0; lineNumber < image.Height; lineNumber++)
				{
					var displ = (int)(Math.Sin(angle) * horizontalWaveAmplitude * SmoothScale);

					var lokScanline = new Rectangle(0, lineNumber, image.Width, 1);
					graphics.DrawImage(image, displ, lineNumber, lokScanline, GraphicsUnit.Pixel);

					angle += sizeCoefficient;
				}
			}
            
			/// <summary>
			/// Shifts each column vertically by sin(angle) times verticalWaveAmplitude*2, with the
			/// angle advancing 3π/width per column, so the width holds one and a half periods. The
			/// default amplitude of 10 gives up to 20 pixels either way.
			/// </summary>
			private void WaveVertical(Bitmap image, Graphics graphics)
			{
				double sizeCoefficient = (Math.PI * verticalWaveCount) / image.Width;

                // random initial angle
				double angle = random.NextDouble() * Math.PI;
				for (int pixelNumber = 0; pixelNumber < image.Width; pixelNumber++)
				{
					var displ = (int)(Math.Sin(angle) * verticalWaveAmplitude * SmoothScale);

					// copy one vertical scanline and place it times with offset
					var lokScanline = new Rectangle(pixelNumber, 0, 1, image.Height);
					graphics.DrawImage(image, pixelNumber, displ, lokScanline, GraphicsUnit.Pixel);

					angle += sizeCoefficient;
				}
			}

            /// <summary>
            /// Scatters 250, 375 or 500 filled ellipses in noiseColor, each 2 to 9 pixels per side,
            /// at random positions; dots that start near the right or bottom edge are clipped
            /// there.
            /// </summary>
            private void AddNoise(Graphics graphics, Rectangle rectangle)
			{
				int lokCount;
				// Levels other than Low, Medium and High add no dots.
				switch (noiseLevel)
				{
					case NoiseLevel.Low:
						lokCount = 250;
						break;
					case NoiseLevel.Medium:
						lokCount = 375;
						break;
					case NoiseLevel.High:
						lokCount = 500;
						break;
                    default:
                        return;
				}

                using (var brush = new SolidBrush(noiseColor))
				{
					for (int dotIndex = 0; dotIndex < lokCount; dotIndex++)
					{
						var x = random.Next(rectangle.Width);
						var y = random.Next(rectangle.Height);
						var w = random.Next(2, 10);
						var h = random.Next(2, 10);
						graphics.FillEllipse(brush, x, y, w, h);
					}
				}
			}

			/// <summary>
			/// Draws noiseLinesCount three-point cardinal curves with tension 0.75. The first point
			/// lies in the central half of the rectangle, and each next point moves from the
			/// previous one by up to a twelfth of the width and a third of the height. Example: on
			/// the default 600x140 canvas, the start x is 150 to 449 and steps fall in [-50, 50)
			/// horizontally and [-46, 46) vertically.
			/// </summary>
			private void AddLines(Graphics graphics, Rectangle rectangle)
			{
				if (noiseLinesCount <= 0)
				{
					return;
				}
				using (Pen pen = new Pen(noiseLinesColor, noiseLineWidth))
				{
					var shiftX = rectangle.Width / 12;
					var shiftY = rectangle.Height / 3;

					for (int lineIndex = 0; lineIndex < noiseLinesCount; lineIndex++)
					{
						var pts = new PointF[3];
						pts[0] = new PointF(rectangle.Width / 4 + random.Next(rectangle.Width / 2), rectangle.Height / 4 + random.Next(rectangle.Height / 2));
						pts[1] = new PointF(pts[0].X + random.Next(-shiftX, shiftX), pts[0].Y + random.Next(-shiftY, shiftY));
						pts[2] = new PointF(pts[1].X + random.Next(-shiftX, shiftX), pts[1].Y + random.Next(-shiftY, shiftY));
						graphics.DrawCurve(pen, pts, 0.75f);
					}
				}
			}
		}
	}
}
