/*
 * Copies the request values the program reads from an IHttpRequest into a standalone object.
 * Strings are copied by value. Cookies and the query string go into new collections, so adding to
 * or removing from the source collections does not reach this copy. Browser keeps the source's
 * object and is the only settable property.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace Daldalio.Adaxes.Web.Common
{
    public sealed class CollectHttpRequest : IHttpRequest
    {
        string applicationPath;
        string appRelativeCurrentExecutionFilePath;
        HttpBrowserCapabilities browser;
        HttpCookieCollection cookies;
        string rawUrl;
        NameValueCollection queryString;
        string physicalApplicationPath;
        string userHostName;
        string userHostAddress;

        public CollectHttpRequest(IHttpRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            this.applicationPath = request.ApplicationPath;
            this.appRelativeCurrentExecutionFilePath = request.AppRelativeCurrentExecutionFilePath;
            this.browser = request.Browser;
            // The new collection holds the same HttpCookie objects as the source. Only membership
            // is separate; changes to a cookie's contents are shared.
            this.cookies = new HttpCookieCollection();
            foreach (string key in request.Cookies)
            {
                this.cookies.Add(request.Cookies[key]);
            }
            this.physicalApplicationPath = request.PhysicalApplicationPath;
            this.rawUrl = request.RawUrl;
            this.queryString = new NameValueCollection();
            // This NameValueCollection.Add overload appends every key with all of its values, so
            // multi-valued query keys keep every value.
            this.queryString.Add(request.QueryString);
            this.userHostName = request.UserHostName;
            this.userHostAddress = request.UserHostAddress;
        }

        public string ApplicationPath
        {
            get { return applicationPath;}
        }

        public string AppRelativeCurrentExecutionFilePath
        {
            get { return appRelativeCurrentExecutionFilePath; }
        }

        public HttpBrowserCapabilities Browser
        {
            get { return browser;}
            set { browser = value;}
        }

        public HttpCookieCollection Cookies
        {
            get { return cookies;}
        }

        public string PhysicalApplicationPath
        {
            get { return physicalApplicationPath;}
        }

        public string RawUrl
        {
            get { return rawUrl; }
        }

        public NameValueCollection QueryString
        {
            get { return queryString;}
        }

        public string UserHostName
        {
            get { return userHostName;}
        }

        public string UserHostAddress
        {
            get { return userHostAddress;}
        }
    }
}
