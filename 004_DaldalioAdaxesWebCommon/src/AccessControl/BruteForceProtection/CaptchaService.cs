/*
 * Generates captcha challenges and checks the answers. CreateImage draws random text from the
 * configured character set using a cryptographic generator, renders it as a PNG, and stores the
 * text in the injected ICaptchaStorage under a key that becomes the image id. Rendering happens on
 * a bitmap twice the configured size. Glyphs are placed and jittered, the bitmap is rippled by
 * sine waves, curves and dots are drawn on top, and the result is scaled down. IsValid looks up
 * the id, deletes the entry and compares the answer, so a found id is consumed by its first check.
 * All drawing settings are read once, in the constructor.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class CaptchaService : ICaptchaService
    {
        #region Fields

        private readonly TimeSpan captchaItemLifeTime = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Drawing happens at this multiple of the configured size and is scaled back down at the
        /// end. Font sizes, wave amplitudes and the glyph layout square are all multiplied by it.
        /// Example: a 200×50 captcha is drawn on a 400×100 bitmap.
        /// </summary>
        private const int SmoothScale = 2;

        /// <summary>
        /// Drives only the visual randomness: positions, sizes, distortion, waves, lines and noise.
        /// The captcha characters come from secureRandom instead.
        /// </summary>
        private readonly Random random = new Random(DateTime.Now.GetHashCode());

        /// <summary>
        /// Static and shared by all instances; only GetSecureRandomNumber uses it.
        /// </summary>
        private static readonly RandomNumberGenerator secureRandom = RandomNumberGenerator.Create();

        /// <summary>
        /// Used when the configured CharSet is null or empty. It has 30 characters and leaves out
        /// i, j, l, o, 0 and 1.
        /// </summary>
        private const string DefaultCharset = "abcdefghkmnpqrstuvwxyz23456789";

        /// <summary>
        /// Each glyph's layout square starts at a random vertical offset from -10 to 9, plus
        /// PaddingTop, so from 0 to 19 working pixels.
        /// </summary>
        private const int MaxVerticalShift = 10;
        private const int PaddingTop = 10;

        /// <summary>
        /// Gap from one glyph's layout square to the next: a random value from 36 to 49 working
        /// pixels, since Random.Next excludes its upper bound.
        /// </summary>
        private const int MinHorizontalShift = 36;
        private const int MaxHorizontalShift = 50;

        private const int VerticalWaveCount = 3;
        private const int HorizontalWaveCount = 2;

        /// <summary>
        /// Pen width, in working pixels, of the curves drawn by AddLines.
        /// </summary>
        private const float NoiseLineWidth = 4;
        
        /// <summary>
        /// X position, in working pixels, of the first glyph's layout square.
        /// </summary>
        private const int StartHorizontalPos = 60;

        #endregion

        #region Dependencies

        /// <summary>
        /// Holds issued captcha texts between CreateImage and IsValid; this class only adds, looks
        /// up and removes entries.
        /// </summary>
        private readonly ICaptchaStorage captchaStorage;

        private readonly int width;
        private readonly int height;
        /// <summary>
        /// Set to Transparent (alpha 0) in the constructor, so the image gets no background fill
        /// and WaveImage takes its clone-and-clear path.
        /// </summary>
        private Color backgroundColor;
        private readonly FontFamily fontFamily;
        private readonly CaptchaFontStyles fontStyle;
        private readonly int minFontSize;
        private readonly int maxFontSize;
        private readonly Color fontColor;
        private readonly CaptchaFontDistortions fontDistortionLevel;
        private readonly int horizontalWaveAmplitude;
        private readonly int verticalWaveAmplitude;
        private readonly int noiseLinesCount;
        private readonly Color noiseLinesColor;
        private readonly CaptchaNoiseLevel noiseLevel;
        private readonly Color noiseColor;
        private readonly string charSet;
        private readonly int captchaLength;

        /// <summary>
        /// Used for both glyphs and curves whenever the theme is anything other than ADM_LIGHT.
        /// Noise dots keep noiseColor in every theme.
        /// </summary>
        private readonly Color darkThemeColor;

        #endregion

        #region Constructors

        public CaptchaService(
            WebInterfaceConfigurationBase activeConfiguration,
            ICaptchaStorage captchaStorage)
        {
            if (activeConfiguration == null)
            {
                throw new ArgumentNullException(nameof(activeConfiguration));
            }

            if (captchaStorage == null)
            {
                throw new ArgumentNullException(nameof(captchaStorage));
            }

            // Each drawing setting is copied into a field here, so the instance keeps the values
            // it was built with.
            CaptchaSettingsDto captchaSettings = activeConfiguration.BruteForceProtection.CaptchaSettings;

            // A null or empty CharSet falls back to DefaultCharset. This keeps charSet non-empty,
            // as GetSecureRandomNumber needs a positive length.
            if (!string.IsNullOrEmpty(captchaSettings.CharSet))
            {
                charSet = captchaSettings.CharSet;
            }
            else
            {
                charSet = DefaultCharset;
            }

            width = captchaSettings.CaptchaWidth;
            height = captchaSettings.CaptchaHeight;

            backgroundColor = Color.Transparent;

            // An unknown font name falls back to the generic sans-serif family; see GetFontFamily.
            fontFamily = GetFontFamily(captchaSettings.FontFamilyName);
            fontStyle = captchaSettings.FontStyle;

            minFontSize = captchaSettings.MinFontSize;
            maxFontSize = captchaSettings.MaxFontSize;

            // The settings hold colors as OLE color integers. FontColor, NoiseLinesColor and
            // NoiseColor all go through the same conversion.
            fontColor = ColorTranslator.FromOle(captchaSettings.FontColor);

            fontDistortionLevel = captchaSettings.FontDistortionLevel;
            horizontalWaveAmplitude = captchaSettings.HorizontalWaveAmplitude;
            verticalWaveAmplitude = captchaSettings.VerticalWaveAmplitude;

            noiseLinesCount = captchaSettings.NoiseLinesCount;
            noiseLinesColor = ColorTranslator.FromOle(captchaSettings.NoiseLinesColor);

            noiseLevel = captchaSettings.NoiseLevel;
            noiseColor = ColorTranslator.FromOle(captchaSettings.NoiseColor);

            captchaLength = captchaSettings.CaptchaLength;

            darkThemeColor = Color.FromArgb(160, 160, 160);

            this.captchaStorage = captchaStorage;
        }

        #endregion

        #region ICaptchaService

        /// <summary>
        /// The text is generated before drawing and stored afterwards, so ImageId is the storage
        /// key for exactly the text drawn in ImageBytes. Only the bytes and the id are set on the
        /// result, so the answer itself stays in storage.
        /// </summary>
        public CaptchaImage CreateImage(ADM_THEMING_MODE_ENUM themeMode)
        {
            var captchaImage = new CaptchaImage();

            string captchaText = GenerateCaptchaText();
            captchaImage.ImageBytes = GenerateImageBytes(captchaText, themeMode);
            captchaImage.ImageId = captchaStorage.Add(captchaText, captchaItemLifeTime);

            return captchaImage;
        }

        /// <summary>
        /// A null text or id returns false without touching storage, so the entry for that id
        /// remains. A found entry is removed before the comparison, so a wrong answer also consumes
        /// the id and any later check for it returns false. The comparison is culture-aware but
        /// case-sensitive: for the stored text "ab3k", the answer "AB3K" fails.
        /// </summary>
        public bool IsValid(string text, string id)
        {
            if (text == null || id == null)
            {
                return false;
            }

            if (captchaStorage.TryGetValue(id, out string captchaText))
            {
                captchaStorage.Remove(id);

                return StringComparer.InvariantCulture.Equals(captchaText, text);
            }

            return false;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Builds captchaLength characters, each drawn independently and uniformly from charSet, so
        /// repeats are possible. A captchaLength of 0 or less gives an empty string.
        /// </summary>
        private string GenerateCaptchaText()
        {
            var captchaTextBuilder = new StringBuilder();

            for (int captchaIndex = 0; captchaIndex < captchaLength; ++captchaIndex)
            {
                string captchaCharacter = charSet.Substring(
                    startIndex: GetSecureRandomNumber(charSet.Length),
                    length: 1);
                captchaTextBuilder.Append(captchaCharacter);
            }

            return captchaTextBuilder.ToString();
        }

        /// <summary>
        /// Returns a uniform value in [0, maxValue) by rejection sampling. Any 32-bit value at or
        /// above the largest multiple of maxValue is redrawn, which removes the bias a plain modulo
        /// would add. Example with maxValue 30: uint.MaxValue % 30 is 15, so limit is 4294967280.
        /// The 16 values from there upwards are rejected, and each remainder from 0 to 29 stays
        /// equally likely. maxValue must be positive.
        /// </summary>
        private static int GetSecureRandomNumber(int maxValue)
        {
            var buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
            uint value;

            do
            {
                secureRandom.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);

            return (int)(value % (uint)maxValue);
        }
        
        /// <summary>
        /// Draws on a 32-bit premultiplied ARGB bitmap at SmoothScale times the configured size,
        /// then draws that bitmap into a width×height bitmap and encodes the result as PNG.
        /// </summary>
        private byte[] GenerateImageBytes(string text, ADM_THEMING_MODE_ENUM themeMode)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            byte[] result;

            using (var image = new Bitmap(width * SmoothScale, height * SmoothScale, PixelFormat.Format32bppPArgb))
            {
                var rectangle = new Rectangle(0, 0, image.Width, image.Height);

                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    if (backgroundColor.A > 0)
                    {
                        using (var backgroundColorBrush = new SolidBrush(backgroundColor))
                        {
                            graphics.FillRectangle(backgroundColorBrush, rectangle);
                        }
                    }

                    // Order matters here. The text is rippled by WaveImage, while the lines and
                    // noise drawn afterwards are not warped.
                    FillText(text, graphics, themeMode);
                    WaveImage(image, graphics);
                    AddLines(graphics, rectangle, themeMode);
                    AddNoise(graphics, rectangle);
                }

                // flippedImage holds the final image. DrawImage maps the whole working rectangle
                // onto dstRect, for example 400×100 onto 200×50.
                using (var flippedImage = new Bitmap(width, height, PixelFormat.Format32bppPArgb))
                {
                    using (Graphics flipGraphics = Graphics.FromImage(flippedImage))
                    {
                        var dstRect = new Rectangle(0, 0, width, height);
                        flipGraphics.DrawImage(
                            image,
                            dstRect,
                            rectangle,
                            GraphicsUnit.Pixel);

                        using (var ms = new MemoryStream())
                        {
                            flippedImage.Save(ms, ImageFormat.Png);
                            result = ms.ToArray();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Places each character in its own layout square along a left-to-right line. x starts at
        /// 60 and grows by 36 to 49 per character, y is 0 to 19, and the square's side is the
        /// smaller working dimension. Example: for a 200×50 captcha the side is 100, and a
        /// 6-character text starts its last square at an x between 240 and 305.
        /// </summary>
        private void FillText(string text, Graphics graphics, ADM_THEMING_MODE_ENUM themeMode)
        {
            int horizontalPos = StartHorizontalPos;
            int fontSize = Math.Min(width * SmoothScale, height * SmoothScale);

            foreach (char letter in text)
            {
                int verticalPos = random.Next(-MaxVerticalShift, MaxVerticalShift) + PaddingTop;

                var textRect = new Rectangle(
                    horizontalPos,
                    verticalPos,
                    fontSize,
                    fontSize);

                using (var graphicsPath = new GraphicsPath())
                {
                    using (var stringFormat = new StringFormat())
                    {
                        stringFormat.Alignment = StringAlignment.Center;
                        stringFormat.LineAlignment = StringAlignment.Center;

                        // Each glyph gets its own em size, a random value from minFontSize*2 up to
                        // but not including maxFontSize*2. minFontSize must not exceed
                        // maxFontSize, or Random.Next throws.
                        graphicsPath.AddString(
                            letter.ToString(CultureInfo.InvariantCulture),
                            fontFamily,
                            (int)fontStyle,
                            random.Next(
                                minFontSize * SmoothScale,
                                maxFontSize * SmoothScale),
                            textRect,
                            stringFormat);

                        // Distortion is applied per glyph before filling, so each character is
                        // jittered independently.
                        using (Brush brush = new SolidBrush(themeMode == ADM_THEMING_MODE_ENUM.ADM_LIGHT ? fontColor : darkThemeColor))
                        {
                            DistortText(graphicsPath);
                            graphics.FillPath(brush, graphicsPath);
                        }
                    }
                }

                horizontalPos += random.Next(MinHorizontalShift, MaxHorizontalShift);
            }
        }

        /// <summary>
        /// Moves every point of the glyph outline right and down by a random 0 to radius-1 pixels,
        /// with radius 8, 5 or 3 by level. The outline wobbles and drifts slightly down-right; any
        /// other level leaves the path untouched. The shifted points are written back by rebuilding
        /// the path from them with the original point types, which keeps the curve and close
        /// markers intact.
        /// </summary>
        private void DistortText(GraphicsPath graphicsPath)
        {
            int radius;

            switch (fontDistortionLevel)
            {
                case CaptchaFontDistortions.High:
                    radius = 8;
                    break;

                case CaptchaFontDistortions.Medium:
                    radius = 5;
                    break;

                case CaptchaFontDistortions.Low:
                    radius = 3;
                    break;

                default:
                    return;
            }

            PathData pathData = graphicsPath.PathData;

            for (int index = 0; index < pathData.Points.Length; ++index)
            {
                PointF currentPoint = pathData.Points[index];

                pathData.Points[index] = new PointF(
                    currentPoint.X + random.Next(radius),
                    currentPoint.Y + random.Next(radius));
            }

            graphicsPath.Reset();
            graphicsPath.AddPath(new GraphicsPath(pathData.Points, pathData.Types), false);
        }

        /// <summary>
        /// Applies the horizontal ripple, then the vertical one, each only when its amplitude is
        /// positive. With no background, the bitmap is cloned, cleared and redrawn strip by strip
        /// from the clone. The source therefore does not change while it is read, and no unshifted
        /// pixels remain.
        /// </summary>
        private void WaveImage(Bitmap image, Graphics graphics)
        {
            if (horizontalWaveAmplitude > 0)
            {
                if (backgroundColor.A > 0)
                {
                    WaveHorizontal(image, graphics);
                }
                else
                {
                    // When usingn image instead of a background color, it requires special handling.
                    using (var imgCopy = (Bitmap)image.Clone())
                    {
                        graphics.Clear(Color.Transparent);
                        WaveHorizontal(imgCopy, graphics);
                    }
                }
            }

            // The vertical pass clones the bitmap again, so it works on the horizontally rippled
            // result.
            if (verticalWaveAmplitude > 0)
            {
                if (backgroundColor.A > 0)
                {
                    WaveVertical(image, graphics);
                }
                else
                {
                    using (var imgCopy = (Bitmap)image.Clone())
                    {
                        graphics.Clear(Color.Transparent);
                        WaveVertical(imgCopy, graphics);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws each one-pixel row shifted sideways by sin(phase) × horizontalWaveAmplitude ×
        /// SmoothScale, truncated to whole pixels. The phase starts at a random point in [0, π) and
        /// advances by 2π/height per row, so one full sine period spans the height. Example:
        /// amplitude 5 gives shifts within -10 to 10 working pixels.
        /// </summary>
        private void WaveHorizontal(Bitmap image, Graphics graphics)
        {
            double currentRad = (Math.PI * 2) / image.Height;
            double rand = random.NextDouble();

            double startRad = rand * Math.PI;

            for (int rectHeightPtr = 0; rectHeightPtr < image.Height; ++rectHeightPtr)
            {
                double yPos = Math.Sin(startRad) * (horizontalWaveAmplitude * SmoothScale);

                var imageRect = new Rectangle(
                    x: 0,
                    y: rectHeightPtr,
                    width: image.Width,
                    height: 1);

                graphics.DrawImage(image, (int)yPos, rectHeightPtr, imageRect, GraphicsUnit.Pixel);

                startRad += currentRad;
            }
        }

        /// <summary>
        /// The same ripple turned sideways. Each one-pixel column is redrawn moved up or down by
        /// sin(phase) × verticalWaveAmplitude × SmoothScale, with the phase advancing by 3π/width
        /// per column, which gives one and a half periods across the width.
        /// </summary>
        private void WaveVertical(Bitmap image, Graphics graphics)
        {
            double currentRad = (Math.PI * VerticalWaveCount) / image.Width;
            double rand = random.NextDouble();

            double startRad = rand * Math.PI;

            for (int rectWidthPtr = 0; rectWidthPtr < image.Width; ++rectWidthPtr)
            {
                double yPos = Math.Sin(startRad) * (verticalWaveAmplitude * SmoothScale);

                var imageRect = new Rectangle(
                    x: rectWidthPtr,
                    y: 0,
                    width: 1,
                    height: image.Height);

                graphics.DrawImage(image, rectWidthPtr, (int)yPos, imageRect, GraphicsUnit.Pixel);

                startRad += currentRad;
            }
        }

        /// <summary>
        /// Draws noiseLinesCount three-point cardinal curves with tension 0.75. The first point
        /// lies in the middle half of the bitmap. Each next point moves from the previous one by
        /// less than a twelfth of the width and less than a third of the height, in either
        /// direction. Example on 400×100: the start x is 100 to 299, and each step is -33 to 32 in
        /// x and -33 to 32 in y.
        /// </summary>
        private void AddLines(
            Graphics graphics,
            Rectangle rectangle,
            ADM_THEMING_MODE_ENUM themeMode)
        {
            if (noiseLinesCount <= 0)
            {
                return;
            }

            using (var linesPen = new Pen(themeMode == ADM_THEMING_MODE_ENUM.ADM_LIGHT ? noiseLinesColor : darkThemeColor, NoiseLineWidth))
            {
                int centerX = rectangle.Width / 12;
                int centerY = rectangle.Height / 3;
                for (int i = 0; i < noiseLinesCount; ++i)
                {
                    var points = new PointF[3];
                    points[0] = new PointF(
                        rectangle.Width / 4 + random.Next(rectangle.Width / 2),
                        rectangle.Height / 4 + random.Next(rectangle.Height / 2));
                    points[1] = new PointF(
                        points[0].X + random.Next(-centerX, centerX),
                        points[0].Y + random.Next(-centerY, centerY));
                    points[2] = new PointF(
                        points[1].X + random.Next(-centerX, centerX),
                        points[1].Y + random.Next(-centerY, centerY));

                    graphics.DrawCurve(linesPen, points, 0.75f);
                }
            }
        }

        /// <summary>
        /// Scatters 250, 375 or 500 filled ellipses by level, each 2 to 9 pixels wide and high, at
        /// random spots anywhere in the bitmap; any other level adds none. The dots use noiseColor
        /// in every theme and are drawn last, over the text and lines.
        /// </summary>
        private void AddNoise(Graphics graphics, Rectangle rectangle)
        {
            int noisePointCount;

            switch (noiseLevel)
            {
                case CaptchaNoiseLevel.Low:
                    noisePointCount = 250;
                    break;

                case CaptchaNoiseLevel.Medium:
                    noisePointCount = 375;
                    break;

                case CaptchaNoiseLevel.High:
                    noisePointCount = 500;
                    break;

                default:
                    return;
            }

            using (var noiseBrush = new SolidBrush(noiseColor))
            {
                for (int i = 0; i < noisePointCount; ++i)
                {
                    int x = random.Next(rectangle.Width);
                    int y = random.Next(rectangle.Height);
                    int w = random.Next(2, 10);
                    int h = random.Next(2, 10);

                    graphics.FillEllipse(noiseBrush, x, y, w, h);
                }
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// The FontFamily constructor throws ArgumentException for a name that is not an installed
        /// family. That case falls back to the generic sans-serif family instead of failing
        /// construction of the service.
        /// </summary>
        private static FontFamily GetFontFamily(string fontFamilyString)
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

        #endregion
    }
}
