/*
 * Serves an image as the HTTP response, taken either from a directory object's thumbnailPhoto
 * attribute or from a byte array held in the ASP.NET cache under the "guid" query parameter. If
 * neither source yields bytes, it loads a bundled default photo instead. The optional width/height
 * and overlay query parameters then resize the image and stamp a second image onto it. Any failure
 * while converting replaces the result with the unconverted default image. The response content
 * type is detected from the final bytes. Every method is static and the handler keeps no
 * per-request fields, which is what makes returning true from IsReusable workable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Provides a handler for fetching images at runtime.
    /// </summary>
    public class FetchImageHandler : IHttpHandler, IRequiresSessionState
    {
        #region IHttpHandler members

        /// <summary>
        /// Gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler"></see> instance.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Web.IHttpHandler"></see> instance is reusable; otherwise, false.</returns>
        public bool IsReusable
        {
            // Returning true is consistent with the class holding no instance state: every helper
            // below is static and works only on the HttpContext passed in.
            get { return true; }
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="context">The <see cref="System.Web.HttpContext"/> object that provides references to the intrinsic server objects (for example, Request, Response, Session and Server) used to service Hypertext Transfer Protocol (HTTP) requests.</param>
        public void ProcessRequest(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Last-resort guard: failures that escape ProcessRequestMain are recorded on the
            // context instead of being thrown out of the handler. The main one is GetDefaultImage
            // throwing when the default file is missing.
            try
            {
                ProcessRequestMain(context);
            }
            catch (Exception ex)
            {
                context.AddError(ex);
            }
        }

        private static void ProcessRequestMain(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Any exception while reading the source image, such as an InvalidCastException from a
            // cache entry that is not a byte array, is treated like "no image" and leads to the
            // default image.
            byte[] fileBinary;
            try
            {
                fileBinary = GetFileBinary(context);
            }
            catch (Exception)
            {
                fileBinary = null;
            }

            if (fileBinary == null)
            {
                fileBinary = GetDefaultImage(context);
            }

            // If resizing or overlaying throws, for example on a zero width, bytes that are not a
            // valid image, or an overlay outside the images folder, the response falls back to the
            // default image. That image has neither the requested size nor the overlay applied.
            try
            {
                fileBinary = ConvertImage(fileBinary, context);
            }
            catch (Exception)
            {
                fileBinary = GetDefaultImage(context);
            }

            SendFile(context, fileBinary);
        }

        #endregion

        /// <summary>
        /// A directory path in the query string takes priority over the cache key, so a request
        /// carrying both always reads from the directory. Null means neither parameter was
        /// supplied.
        /// </summary>
        private static byte[] GetFileBinary(HttpContext context)
        {
            // Get file binary from directory.
            AdsPath objectPath = QueryStringUtils.GetAdsPathParameter(HttpContextImpl.GetCurrent(context));

            if (objectPath != null)
            {
                return GetFileBinaryFromDirectory(objectPath, context);
            }

            // Otherwise, load from cache.
            string cacheKey = context.Request.QueryString["guid"];
            if (!string.IsNullOrEmpty(cacheKey))
            {
                return FileBinaryFromCache(cacheKey, context);
            }

            return null;
        }

        private static byte[] FileBinaryFromCache(string cacheKey, System.Web.HttpContext context)
        {
            // A missing or expired cache entry gives null, which the caller turns into the default
            // image.
            return (byte[])context.Cache.Get(cacheKey);
        }

        private static byte[] GetFileBinaryFromDirectory(AdsPath objectPath, System.Web.HttpContext context)
        {
            // The search has base scope, so it inspects only the object at objectPath itself, and
            // the filter objectClass=* matches any object. Only thumbnailPhoto is requested.
            try
            {
                IHttpContext httpContext = HttpContextImpl.GetCurrent(context);

                DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(objectPath, httpContext);
                searcher.SearchFilter = "(objectClass=*)";
                searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
                searcher.SetPropertiesToLoad(new string[] { "thumbnailPhoto" });
                IList<DirectoryObjectInfo> objectInfos = searcher.ExecuteSearch();

                // Both an object that cannot be found and a search that throws give null, so a bad
                // path still ends in the default image rather than an error.
                if (objectInfos.Count == 0)
                {
                    return null;
                }

                return objectInfos[0].GetPropertyValue<byte[]>("thumbnailPhoto");
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] ConvertImage(byte[] source, HttpContext context)
        {
            //Resize.
            string widthString = context.Request.QueryString["width"];
            string heightString = context.Request.QueryString["height"];
            int width;
            int height;
            // Resizing happens only when both width and height are present and parse as integers.
            // Supplying only one of them leaves the image at its original size.
            if (!string.IsNullOrEmpty(widthString)
                && !string.IsNullOrEmpty(heightString)
                && int.TryParse(widthString, out width)
                && int.TryParse(heightString, out height))
            {
                source = ResizeImage(source, width, height);
            }

            //Add overlay.
            string overlay = context.Request.QueryString["overlay"];
            // The overlay is applied after any resize, so it is drawn at its own pixel size onto
            // the already resized canvas.
            if (!string.IsNullOrEmpty(overlay))
            {
                source = AddOverlay(source, overlay, context);
            }

            return source;
        }

        private static byte[] AddOverlay(byte[] source, string overlay, HttpContext context)
        {
            // The overlay name comes from the query string, so the mapped path is checked against
            // the folder that holds the default image. A name that resolves elsewhere, for example
            // through "..", throws and the default image is sent instead.
            string overlayFilePath = context.Server.MapPath(CommonImages.BuildImageUrl(overlay));
            string imagesFolder = Path.GetDirectoryName(context.Server.MapPath(CommonImages.BuildImageUrl("unknown.photo.png")));
            if (!IsInsideFolder(overlayFilePath, imagesFolder))
            {
                throw new ArgumentException("overlay");
            }

            using (MemoryStream ms = new MemoryStream(source))
            using (System.Drawing.Image image = new System.Drawing.Bitmap(ms))
            using (System.Drawing.Image imageOverlay = new System.Drawing.Bitmap(overlayFilePath))
            using (var graphics = System.Drawing.Graphics.FromImage(image))
            {
                // The overlay's top-left corner is offset so that the overlay sits flush in the
                // bottom-right corner of the base image. The result is always re-encoded as PNG,
                // whatever the input format was.
                graphics.DrawImage(imageOverlay, image.Width - imageOverlay.Width, image.Height - imageOverlay.Height);
                using (MemoryStream newMs = new MemoryStream())
                {
                    image.Save(newMs, System.Drawing.Imaging.ImageFormat.Png);
                    return newMs.ToArray();
                }
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // The trailing separator is appended so that a sibling folder sharing a name prefix
            // does not match. Example: the folder "C:\site\img" becomes "C:\site\img\", so
            // "C:\site\img2\a.png" is rejected while "C:\site\img\a.png" passes. The comparison
            // ignores case.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private static byte[] ResizeImage(byte[] source, int width, int height)
        {
            using (MemoryStream ms = new MemoryStream(source))
            using (System.Drawing.Image imgPhoto = new System.Drawing.Bitmap(ms))
            {
                // Uses the smaller of the two ratios so the whole photo fits inside the requested
                // box while keeping its aspect ratio, then centres it. Example: a 200x100 photo
                // into 50x50 gives factor min(0.25, 0.5) = 0.25, so it is drawn at 50x25 at offset
                // (0, 12). A factor above 1 enlarges the photo.
                double scalingFactor = Math.Min((double)width / imgPhoto.Width, (double)height / imgPhoto.Height);
                int redWidth = (int)(imgPhoto.Width * scalingFactor);
                int redHeight = (int)(imgPhoto.Height * scalingFactor);
                int redX = (width - redWidth) / 2;
                int redY = (height - redHeight) / 2;

                System.Drawing.Rectangle sourceRectangle =
                    new System.Drawing.Rectangle(0, 0, imgPhoto.Width, imgPhoto.Height);
                System.Drawing.Rectangle destinationRectangle =
                    new System.Drawing.Rectangle(redX, redY, redWidth, redHeight);

                // The output canvas always has exactly the requested width and height. Any margin
                // left by the aspect-ratio fit keeps the new bitmap's initial pixels.
                using (System.Drawing.Bitmap bmPhoto =
                    new System.Drawing.Bitmap(width, height))
                using (var grPhoto =
                    System.Drawing.Graphics.FromImage(bmPhoto))
                {
                    grPhoto.InterpolationMode =
                        System.Drawing.Drawing2D.InterpolationMode.High;

                    grPhoto.DrawImage(imgPhoto, destinationRectangle, sourceRectangle, System.Drawing.GraphicsUnit.Pixel);
                    using (MemoryStream newMs = new MemoryStream())
                    {
                        bmPhoto.Save(newMs, System.Drawing.Imaging.ImageFormat.Png);

                        return newMs.ToArray();
                    }
                }
            }
        }

        private static void SendFile(System.Web.HttpContext context, byte[] fileBinary)
        {
            // Detect the file format.
            FileFormat fileFormat = FileFormat.GetFileFormat(fileBinary);
            if (fileFormat != null)
            {
                context.Response.ContentType = fileFormat.MimeType;
            }
            else
            {
                context.Response.ContentType = "application/octet-stream";
            }

            // Caching is disabled, so a changed photo or a different overlay is fetched again on
            // the next request.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.StatusCode = 200;
            context.Response.BufferOutput = true;
            context.Response.OutputStream.Write(fileBinary, 0, fileBinary.Length);
            context.Response.Flush();
        }

        private static byte[] GetDefaultImage(System.Web.HttpContext context)
        {
            string defaultImageUrl = CommonImages.BuildImageUrl("unknown.photo.png");
            string defaultImagePath = context.Server.MapPath(defaultImageUrl);
            // The default image is the fallback for every other failure, so its absence is logged
            // and raised as an HttpException. ProcessRequest then records that exception on the
            // context.
            if (!File.Exists(defaultImagePath))
            {
                string message = ExceptionHelper.FormatMessage(
                                                    Strings.ErrorDefaultImageNotFoundTemplate,
                                                    defaultImageUrl);
                Logger.Log(MessageType.Error, message);
                throw new HttpException(message);
            }

            return File.ReadAllBytes(defaultImagePath);
        }
    }
}
