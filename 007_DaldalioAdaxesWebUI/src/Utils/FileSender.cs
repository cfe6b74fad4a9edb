namespace Daldalio.Adaxes.Web.UI.Utils
{
    using System;
    using System.Text;
    using System.Web;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Provides functionality to send files.
    /// </summary>
    internal static class FileSender
    {
        /// <summary>
        /// Sends specified file using HTTP response.
        /// </summary>
        /// <param name="filename">The filename (without path) to be displayed by the browser in inquiry box to save file.</param>
        /// <param name="contentType">Specifies the HTTP MIME type for the file.</param>
        /// <param name="content">The content (binary) of the file.</param>
        public static void Send(string filename, string contentType, byte[] content)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(filename, "filename");
            ExceptionHelper.ThrowIfNullOrEmpty(contentType, "contentType");
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            HttpResponse response = HttpContext.Current.Response;

            // Headers are cleared first so only this file's type and disposition are sent.
            response.ClearHeaders();
            response.ContentType = contentType;

            HttpRequest request = HttpContext.Current.Request;

            if (request.Browser.Browser.IndexOf("IE", StringComparison.OrdinalIgnoreCase) > -1)
            {
                // Branches test the browser name, so "IE" matches any browser name containing
                // those letters.
                response.AddHeader("Content-Disposition", "attachment; filename=\"" + HttpUtility.UrlPathEncode(filename) + "\"");
            }
            else if (request.Browser.Browser.IndexOf("FireFox", StringComparison.OrdinalIgnoreCase) > -1)
            {
                // The name is sent as an RFC 2047 UTF-8 Base64 encoded word so that names with
                // non-ASCII characters arrive intact.
                string encodedFilename = Convert.ToBase64String(Encoding.UTF8.GetBytes(filename));

                response.AddHeader("Content-Disposition", "attachment; filename=\"=?utf-8?B?" + encodedFilename + "?=\"");
            }
            else
            {
                response.AddHeader("Content-Disposition", "attachment; filename=\"" + filename + "\"");
            }

            response.ClearContent();

            response.BinaryWrite(content);
            // End stops the request with a ThreadAbortException, so callers must not expect code
            // after Send to run.
            response.End();
        }
    }
}
