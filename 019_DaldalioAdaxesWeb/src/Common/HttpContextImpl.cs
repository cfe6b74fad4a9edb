/*
 * Wraps the ASP.NET context of one HTTP request behind IHttpContext so other code works against
 * interfaces instead of System.Web types. GetCurrent keeps one wrapper per request in
 * context.Items, so repeated calls during the same request share it. The wrapper builds its
 * request, response, cache and session adapters on first access and keeps them for its own
 * lifetime. The nested adapters forward calls straight to the System.Web objects, except that
 * redirects first pass the URL through Utils.UrlBuilder.GetSafeRedirectUrl.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Security;

namespace Daldalio.Adaxes.Web.Common
{
  #region Wrapper for System.Web.HttpContext

  /// <summary>
  /// Describes a context for an HTTP request.
  /// </summary>
  public sealed class HttpContextImpl: IHttpContext
  {
    #region Members

    /// <summary>
    /// A private object instance as the Items key cannot match any string or other key stored by
    /// outside code, so only this class can reach the stored wrapper.
    /// </summary>
    private static readonly object contextKey = new object();

    /// <summary>
    /// These adapter fields stay null until their property is first read, then hold the created
    /// adapter for the rest of the request.
    /// </summary>
    private CacheImpl cache = null;
    private HttpContext context = null;
    private HttpRequestImpl request = null;
    private HttpResponseImpl response = null;
    private SessionStateDictionary session = null;

    #endregion

    #region Constructors

    /// <summary>
    /// The constructor is private, so wrappers are created only through GetCurrent, which stores
    /// one per HttpContext.
    /// </summary>
    private HttpContextImpl(HttpContext context)
    {
      this.context = context;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the <b>ICache</b> interface associated with the current HTTP request.
    /// </summary>
    public ICache Cache
    {
      get
      {
        // The adapter is created on the first read and reused afterwards, so callers always get
        // the same ICache instance from this wrapper.
        if (cache == null)
          cache = new CacheImpl(context.Cache);

        return cache;
      }
    }

    /// <summary>
    /// Gets information about an user's identity.
    /// </summary>
    public UserIdentity CurrentUser
    {
      get
      {
        // A missing principal, a missing identity or an anonymous user all produce a default
        // UserIdentity instead of null, so callers need no null check.
        if (context.User == null || context.User.Identity == null ||
          !context.User.Identity.IsAuthenticated)
        {
          return new UserIdentity();
        }
        // A forms authentication identity also carries its ticket's UserData into the result; any
        // other authenticated identity supplies only its name.
        FormsIdentity identity = context.User.Identity as FormsIdentity;
        if (identity != null)
        {
          return new UserIdentity(identity.Name, identity.Ticket.UserData);
        }
        return new UserIdentity(context.User.Identity.Name);
      }
    }

    /// <summary>
    /// Gets an <b>IDictionary</b> object that can be used
    /// to hold data while processing an HTTP request.
    /// </summary>
    public System.Collections.IDictionary Items
    {
      get
      {
        return context.Items;
      }
    }

    /// <summary>
    /// Gets the HTTP Request object for the current HTTP request.
    /// </summary>
    public IHttpRequest Request
    {
      get
      {
        if (request == null)
          request = new HttpRequestImpl(context.Request);

        return request;
      }
    }

    /// <summary>
    /// Gets the HTTP Response object for the current HTTP response.
    /// </summary>
    public IHttpResponse Response
    {
      get
      {
        if (response == null)
          response = new HttpResponseImpl(context.Response);

        return response;
      }
    }

    /// <summary>
    /// Gets the <b>IDictionary</b> instance associated with the application.
    /// </summary>
    public System.Collections.IDictionary Session
    {
      get
      {
        // Session is null when the current handler has no session state; the property then returns
        // null, and because the field stays null, a later read wraps the session if it has become
        // available.
        if (session == null && context.Session != null)
          session = new SessionStateDictionary(context.Session);

        return session;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the current instance of <b>HttpContextImpl</b>.
    /// </summary>
    public static HttpContextImpl GetCurrent(HttpContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      // The first call in a request creates and stores the wrapper, and later calls return that
      // same object. The cast relies on this class being the only writer under contextKey, which
      // holds because the key is private.
      if (!context.Items.Contains(contextKey))
        context.Items[contextKey] = new HttpContextImpl(context);

      return (HttpContextImpl)context.Items[contextKey];
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Exposes only the HttpRequest members that IHttpRequest needs. The Browser setter writes
    /// through to the real request.
    /// </summary>
    private sealed class HttpRequestImpl : IHttpRequest
    {
      private HttpRequest request;

      public HttpRequestImpl(HttpRequest request)
      {
        if (request == null)
          throw new ArgumentNullException("request");

        this.request = request;
      }

      public string ApplicationPath
      {
        get
        {
          return request.ApplicationPath;
        }
      }

      public string AppRelativeCurrentExecutionFilePath
      {
        get
        {
          return request.AppRelativeCurrentExecutionFilePath;
        }
      }

      public HttpBrowserCapabilities Browser
      {
        get
        {
          return request.Browser;
        }
        set
        {
          request.Browser = value;
        }
      }

      public HttpCookieCollection Cookies
      {
        get
        {
          return request.Cookies;
        }
      }

      public string PhysicalApplicationPath
      {
        get
        {
          return request.PhysicalApplicationPath;
        }
      }

      public string RawUrl
      {
        get
        {
          return request.RawUrl;
        }
      }

      public System.Collections.Specialized.NameValueCollection QueryString
      {
        get
        {
          return request.QueryString;
        }
      }

      public string UserHostName
      {
        get
        {
          return request.UserHostName;
        }
      }

			public string UserHostAddress
			{
				get
				{
					return request.UserHostAddress;
				}
			}
    }

    private sealed class HttpResponseImpl : IHttpResponse
    {
      private HttpResponse response;

      /// <summary>
      /// Rejecting null here makes a missing response fail when the adapter is built, not on its
      /// first use.
      /// </summary>
      public HttpResponseImpl(HttpResponse response)
      {
        if (response == null)
          throw new ArgumentNullException("response");

        this.response = response;
      }

      public string ContentType
      {
        get
        {
          return response.ContentType;
        }
        set
        {
          response.ContentType = value;
        }
      }

      public HttpCookieCollection Cookies
      {
        get
        {
          return response.Cookies;
        }
      }

      public bool IsRequestBeingRedirected
      {
        get
        {
          return response.IsRequestBeingRedirected;
        }
      }

      public void AddHeader(string name, string value)
      {
        response.AddHeader(name, value);
      }

      public void BinaryWrite(byte[] buffer)
      {
        response.BinaryWrite(buffer);
      }

      public void ClearContent()
      {
        response.ClearContent();
      }

      public void ClearHeaders()
      {
        response.ClearHeaders();
      }

      public void End()
      {
        response.End();
      }

      /// <summary>
      /// The URL is passed through GetSafeRedirectUrl before ASP.NET sees it. This overload ends
      /// the response, as HttpResponse.Redirect(url) does.
      /// </summary>
      public void Redirect(string url)
      {
        response.Redirect(Utils.UrlBuilder.GetSafeRedirectUrl(url));
      }

      /// <summary>
      /// With endResponse false, execution continues after the redirect header is set, so the
      /// caller must stop producing output itself.
      /// </summary>
      public void Redirect(string url, bool endResponse)
      {
        response.Redirect(Utils.UrlBuilder.GetSafeRedirectUrl(url), endResponse);
      }
    }

    private sealed class CacheImpl : ICache
    {
      private System.Web.Caching.Cache cache;

      public CacheImpl(System.Web.Caching.Cache cache)
      {
        this.cache = cache;
      }

      public object Get(string key)
      {
        return cache.Get(key);
      }

      /// <summary>
      /// The sliding expiration is combined with NoAbsoluteExpiration, and no dependency or removal
      /// callback is set. For example, a one-minute span drops the item after one minute without
      /// any access.
      /// </summary>
      public void Insert(string key, object value, TimeSpan slidingExpiration, CacheItemPriority priority)
      {
        cache.Insert(key, value, null,
          System.Web.Caching.Cache.NoAbsoluteExpiration, slidingExpiration, priority, null);
      }

      /// <summary>
      /// The absolute time is combined with NoSlidingExpiration, so reads do not extend the item's
      /// life past absoluteExpiration.
      /// </summary>
      public void Insert(string key, object value, DateTime absoluteExpiration, CacheItemPriority priority)
      {
        cache.Insert(key, value, null, absoluteExpiration,
          System.Web.Caching.Cache.NoSlidingExpiration, priority, null);
      }

      public object Remove(string key)
      {
        return cache.Remove(key);
      }
    }

    #endregion
  }

  #endregion
}
