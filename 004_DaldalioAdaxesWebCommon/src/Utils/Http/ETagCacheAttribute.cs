/*
 * MVC filter that gives file responses an ETag based on a hash of their content, and answers with
 * 304 Not Modified when the client sends the same value back.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Mvc;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils.Http
{
    public sealed class ETagCacheAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            if (filterContext == null)
                throw new ArgumentNullException("filterContext");

            // Results other than FileContentResult pass through with no ETag.
            var file = filterContext.Result as FileContentResult;
            if (file == null)
            {
                base.OnResultExecuted(filterContext);
                return;
            }

            // A 64-bit hash of the file bytes becomes the ETag, written as a plain decimal number
            // without quotes.
            var hashCode = Fnv64.GetHash(file.FileContents);
            HttpResponseBase response = filterContext.RequestContext.HttpContext.Response;

            string clientETag = filterContext.RequestContext.HttpContext.Request.Headers.Get("If-None-Match");
            long longClienETag;
            // If-None-Match must parse as that exact number. A quoted or different value falls
            // through, and the full body is sent.
            if (clientETag != null && long.TryParse(clientETag.ToString(CultureInfo.InvariantCulture), out longClienETag) && longClienETag == hashCode)
            {
                // The result has already executed, so the written body is cleared and suppressed
                // to send an empty 304.
                response.ClearContent();
                response.StatusCode = 304;
                response.SuppressContent = true;
            }
            response.Headers.Add("ETag", hashCode.ToString(CultureInfo.InvariantCulture));
            base.OnResultExecuted(filterContext);
        }
    }
}
