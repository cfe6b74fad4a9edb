/*
 * Records a subset of response actions without sending anything: content type, added cookies and a
 * redirect. PassChanges replays these onto a real IHttpResponse. Members that would write, clear
 * or end output throw NotSupportedException.
 */
using System;
using System.Web;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public sealed class CollectHttpResponse : IHttpResponse
    {
        HttpCookieCollection cookies;
        string redirectUrl;
        bool redirectEndResponse;
        string contentType;
        /// <summary>
        /// Set by Redirect and never cleared.
        /// </summary>
        bool isRequestBeingRedirected;

        public CollectHttpResponse()
        {
            cookies = new HttpCookieCollection();
        }

        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public HttpCookieCollection Cookies
        {
            get { return cookies; }
        }

        public bool IsRequestBeingRedirected
        {
            get { return isRequestBeingRedirected; }
        }

        public void AddHeader(string name, string value)
        {
            throw new NotSupportedException();
        }

        public void BinaryWrite(byte[] buffer)
        {
            throw new NotSupportedException();
        }

        public void ClearContent()
        {
            throw new NotSupportedException();
        }

        public void ClearHeaders()
        {
            throw new NotSupportedException();
        }

        public void End()
        {
            throw new NotSupportedException();
        }

        public void Redirect(string url)
        {
            Redirect(url, true);
        }

        /// <summary>
        /// A later call replaces the earlier URL and endResponse choice. Null or empty URLs are
        /// rejected, so a non-null redirectUrl always means a redirect was recorded.
        /// </summary>
        public void Redirect(string url, bool endResponse)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(url, "url");

            redirectUrl = url;
            redirectEndResponse = endResponse;
            this.isRequestBeingRedirected = true;
        }

        public void PassChanges(IHttpResponse target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            // A null or empty content type leaves the target's type unchanged, so this cannot
            // clear it.
            if (!String.IsNullOrEmpty(contentType))
            {
                target.ContentType = contentType;
            }

            // Cookies are added to the target in collection order, as the same HttpCookie objects.
            foreach (string key in cookies)
            {
                HttpCookie cookie = cookies[key];
                target.Cookies.Add(cookie);
            }

            // The redirect is replayed after the content type and cookies are set on the target.
            if (redirectUrl != null)
            {
                target.Redirect(redirectUrl, redirectEndResponse);
            }
        }
    }
}
