/*
 * Serves a directory object's thumbnailPhoto as an image response to authenticated users.
 * ProcessRequestMain reads the object named by the path query value with a base-scope search; when
 * path is empty or the object has no photo, it sends a default image from the configured theme's
 * folder instead. Lookup errors are wrapped in HttpException, and ProcessRequest records any
 * exception on the context rather than letting it escape. SendFile picks the content type from the
 * bytes themselves.
 */
namespace Daldalio.Adaxes.Web.UI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.SessionState;
    using global::Resources;
    using Daldalio.Adaxes;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.Security;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Gets object ?path= object image. thumbnailPhoto is used.
    /// If there is no thumbnailPhoto, default image is loaded from Standard theme
    /// </summary>
    public class FetchImageHandler
        : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Used when the system.web/pages section has no theme.
        /// </summary>
        private const string defaultTheme = "Standard"; 

        private const string defaultFilePath = "Images/unknown.photo.png";

        private const string pageSectionPath = "system.web/pages";

        private const string themeDirectory = "App_Themes";



        #region IHttpHandler Members

        /// <summary>
        /// The handler keeps no instance state and every member it uses is static or constant, so
        /// one instance can serve many requests.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                ProcessRequestMain(context);
            }
            catch (Exception error)
            {
                // Exceptions are added to the context's error list instead of being rethrown.
                context.AddError(error);
            }
        }



        #endregion


        private static void ProcessRequestMain(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Runs before any directory access, including the default-image case.
            AuthenticationUtils.EnsureUserIsAuthenticated();

            {
                string path = context.Request.QueryString["path"];

                // A missing or empty path gets the default image with no directory lookup.
                if (string.IsNullOrEmpty(path))
                {
                    SendFile(context, GetDefaultImage(context));
                    return;
                }

                ExecutionContext c = ExecutionContext.Create(context);

                try
                {
                    DirectoryObjectInfoDalc dalc = new DirectoryObjectInfoDalc(c);

                    // Base scope with "(objectClass=*)" returns at most the object at path itself,
                    // loading only thumbnailPhoto.
                    ICollection<DirectoryObjectInfo> objects = dalc.SearchObjects(
                        path,
                        "(objectClass=*)",
                        ADS_SCOPEENUM.ADS_SCOPE_BASE,
                        new string[] { "thumbnailPhoto" },
                        null,
                        null,
                        false);

                    using (IEnumerator<DirectoryObjectInfo> objectsEnum = objects.GetEnumerator())
                    {
                        // An empty result becomes a COM exception, which the catch below wraps
                        // like any other lookup error.
                        if ( !objectsEnum.MoveNext() )
                        {
                            // The object does not exist.
                            throw new ComExceptionBuilder(ComHresult.FromWin32(8240), null).CreateException();
                        }

                        // A null photo falls through to the default image after the enumerator is
                        // disposed.
                        byte[] image = (byte[]) objectsEnum.Current.GetSingleValueProperty("thumbnailPhoto");

                        if ( image != null )
                        {
                            SendFile(context, image);
                            return;
                        }
                    }

                }
                catch (Exception error)
                {
                    // Every error in the lookup, including the not-found case above, becomes an
                    // HttpException whose message includes the original error.
                    string messageTemplate = Strings.ErrorImageNotRetrievedTemplate;

                    string message = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(messageTemplate, error);

                    message = Daldalio.Adaxes.Utils.FormattedMessageUtils.EnsureAccuracy(message);

                    throw new HttpException(message, error);
                }
            }
            // Reached when the object exists but has no photo; errors from reading the default
            // image are not wrapped here.
            SendFile(context, GetDefaultImage(context));
        }

        private static void SendFile(HttpContext context, byte[] fileBinary)
        {
            // The type comes from FileFormat inspecting the bytes; unrecognised content is sent as
            // application/octet-stream.
            FileFormat format = FileFormat.GetFileFormat(fileBinary);

            if (format != null)
            {
                context.Response.ContentType = format.MimeType;
            }
            else
            {
                context.Response.ContentType = "application/octet-stream";
            }

            // Responses are marked no-cache, so each request fetches the photo again.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            context.Response.StatusCode = 200;
            context.Response.BufferOutput = true;
            // Output is buffered, written in one piece and then flushed.
            context.Response.OutputStream.Write(fileBinary, 0, fileBinary.Length);

            context.Response.Flush();
        }

        /// <summary>
        /// Gets the application's default image.
        /// Finds current theme and return file path inside of it
        /// defaultFilePath.
        /// </summary>
        /// <returns></returns>
        private static byte[] GetDefaultImage(HttpContext context)
        {
            // For example, a configured theme "Blue" gives
            // "~/App_Themes/Blue/Images/unknown.photo.png", and no theme gives the Standard
            // folder.
            PagesSection section = (PagesSection) context.GetSection(pageSectionPath);

            string theme;

            if (section == null || string.IsNullOrEmpty(section.Theme))
            {
                theme = defaultTheme;
            }
            else
            {
                theme = section.Theme;
            }

            string filePath = "~/" + themeDirectory + "/" + theme + "/" + defaultFilePath;

            string fileFullPath = context.Server.MapPath(filePath);

            // A missing default image is logged as an error and raised as an HttpException.
            if (!File.Exists(fileFullPath))
            {
                string messageTemplate = Strings.ErrorDefaultImageNotFoundTemplate;

                string message = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(
                    messageTemplate, 
                    filePath);

                Logger.Log(MessageType.Error, message);

                throw new HttpException(message);
            }

            return File.ReadAllBytes(fileFullPath);
        }
    }
}
