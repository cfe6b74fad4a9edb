/*
 * Serves a PNG captcha image as an HTTP handler and keeps its answer in session state.
 * ProcessRequest makes a six-character random answer, has the inner image class draw it on a
 * hatched background with perspective warp and speckles, and writes the bytes to the response.
 * Only then does it store the answer under SessionKey, the same key the CaptchaImage control's
 * IsTextValid reads and removes. Each new request replaces the stored answer, so only the most
 * recently served image can be answered.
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
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    public class GenerateCaptchaHandler : IHttpHandler, IRequiresSessionState
    {
        internal const string SessionKey = "AdaxesCaptchaKey";
        internal const int CaptchaWidth = 306;
        internal const int CaptchaHeight = 70;
        internal const string CaptchaFontFamily = null; // use default

        /// <summary>
        /// The answer is built only from AllowedChars, which holds 30 characters.
        /// </summary>
        internal const int TestStringLength = 6;
        internal const string AllowedChars = "abcdefgijkmnopqrstwxyz23456789";

        /// <summary>
        /// The handler keeps no instance fields, only constants, so one instance can serve many
        /// requests.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            string testString = GenerateTestString();
            CaptchaImage ci =
                new CaptchaImage(testString, CaptchaWidth, CaptchaHeight, CaptchaFontFamily);
            context.Response.Clear();
            context.Response.ContentType = "image/png";
            ci.GenerateImage(context.Response.OutputStream, ImageFormat.Png);
            // The answer is stored only after the image was written, so if drawing throws, the
            // answer from the previous image stays in session.
            context.Session[SessionKey] = testString;
            context.Response.End();
        }

        private static string GenerateTestString()
        {
            StringBuilder sb = new StringBuilder(TestStringLength);
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < TestStringLength; ++i)
                {
                    rng.GetBytes(buffer);
                    // Four random bytes are read as an unsigned number, and its remainder by 30
                    // picks a character; for example 100 % 30 = 10 gives AllowedChars[10], which
                    // is 'm'.
                    int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)AllowedChars.Length);
                    sb.Append(AllowedChars[index]);
                }
            }
            return sb.ToString();
        }

        #region Inner types
        private sealed class CaptchaImage
        {
            string text;
            int width;
            int height;
            string familyName;
            Random random = new Random(DateTime.Now.Millisecond);

            public CaptchaImage(string text, int width, int height, string familyName)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(text, "text");

                if (width <= 0)
                {
                    throw new ArgumentOutOfRangeException("width");
                }

                if (height <= 0)
                {
                    throw new ArgumentOutOfRangeException("height");
                }

                this.text = text;
                this.width = width;
                this.height = height;
                // A null family name, as the handler passes, falls back to the generic serif
                // family.
                this.familyName = familyName ?? FontFamily.GenericSerif.Name;
            }

            public void GenerateImage(Stream stream, ImageFormat imageFormat)
            {
                if (stream == null)
                {
                    throw new ArgumentNullException("stream");
                }

                using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;

                    Rectangle rect = new Rectangle(0, 0, width, height);

                    // draw background

                    using (HatchBrush hatchBrush = new HatchBrush(
                        HatchStyle.SmallConfetti, Color.LightGray, Color.White))
                    {
                        g.FillRectangle(hatchBrush, rect);
                    }

                    FontFamily fontFamilyArg;
                    FontStyle fontStyleArg;
                    float fontSizeArg;
                    GetFontParameters(g, rect, out fontFamilyArg, out fontStyleArg, out fontSizeArg);

                    using (StringFormat format = new StringFormat())
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;

                        path.AddString(text, fontFamilyArg, (int)fontStyleArg, fontSizeArg, rect, format);

                        // Each corner of the warp target moves inward by a random amount up to a
                        // quarter of the width or height; with a 306-wide image the left corners
                        // land between x = 0 and 76.25.
                        float word = 4.0F;
                        PointF[] points =
                        {
							new PointF(random.Next(rect.Width) / word, random.Next(rect.Height) / word),
							new PointF(rect.Width - random.Next(rect.Width) / word, random.Next(rect.Height) / word),
							new PointF(random.Next(rect.Width) / word, rect.Height - random.Next(rect.Height) / word),
							new PointF(rect.Width - random.Next(rect.Width) / word, rect.Height - random.Next(rect.Height) / word)
						};
                        using (Matrix matrix = new Matrix())
                        {
                            matrix.Translate(0.0F, 0.0F);
                            path.Warp(points, rect, matrix, WarpMode.Perspective, 0.0F);
                        }

                        using (HatchBrush hatchBrush = new HatchBrush(
                            HatchStyle.LargeConfetti, Color.LightGray, Color.FromArgb(79, 101, 126)))
                        {
                            g.FillPath(hatchBrush, path);

                            // For the 306 by 70 image the loop draws (306 * 70) / 50 = 428
                            // speckles. Each speckle's width and height is random below 306 / 70 =
                            // 4, so from 0 to 3 pixels.
                            int max = Math.Max(rect.Width, rect.Height);

                            for (int i = 0; i < (int)((rect.Width * rect.Height) / 50.0F); ++i)
                            {
                                int x = random.Next(rect.Width);
                                int y = random.Next(rect.Height);
                                int w = random.Next(max / CaptchaHeight);
                                int h = random.Next(max / CaptchaHeight);
                                g.FillEllipse(hatchBrush, x, y, w, h);
                            }
                        }
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        bitmap.Save(ms, imageFormat);
                        ms.WriteTo(stream);
                    }
                }
            }

            void GetFontParameters(Graphics graphics, Rectangle rect, out FontFamily fontFamilyArg,
                out FontStyle fontStyleArg, out float fontSizeArg)
            {
                // Starts one point above the height, so the first try is a font size equal to the
                // image height. The size then drops one point per pass until the measured text
                // fits the width; for the 70-pixel image the first try is 70.
                fontSizeArg = rect.Height + 1;
                SizeF sizeF;
                do
                {
                    fontSizeArg -= 1;

                    Font font;

                    try
                    {
                        font = new Font(familyName, fontSizeArg);
                    }
                    catch (Exception)
                    {
                        familyName = FontFamily.GenericSerif.Name;
                        font = new Font(familyName, fontSizeArg);
                    }

                    using (font)
                    {
                        sizeF = graphics.MeasureString(text, font);
                        fontFamilyArg = font.FontFamily;
                        fontStyleArg = font.Style;
                        fontSizeArg = font.Size;
                    }
                } while (sizeF.Width > rect.Width);
            }
        }
        #endregion // Inner types

    }
}
