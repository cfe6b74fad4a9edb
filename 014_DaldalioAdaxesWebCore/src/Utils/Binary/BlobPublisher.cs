using System;
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	/// <summary>
	/// Provides methods for publishing binary data.
	/// Published data becomes available for a limited period of time.
	/// </summary>
	[ServiceRegistration(typeof(IBlobPublisher))]
    public class BlobPublisher : IBlobPublisher
    {
	    /// <summary>
	    /// Publishing puts a value in public storage and sets a one-minute HttpOnly cookie whose
	    /// value is a hash of the bytes; fetching needs that cookie.
	    /// </summary>
	    private readonly IHttpContextAccessor contextAccessor;
	    private readonly IBlobStorage blobStorage;
	    private readonly LinkGenerator linkGenerator;

	    public BlobPublisher(IHttpContextAccessor contextAccessor, 
		    IBlobStorage blobStorage, LinkGenerator linkGenerator)
	    {
		    this.contextAccessor = contextAccessor;
		    this.blobStorage = blobStorage;
		    this.linkGenerator = linkGenerator;
	    }

	    /// <summary>
	    /// Publishes the binary data.
	    /// </summary>
	    /// <param name="value">An array of bytes representing the binary data to
	    /// publish.</param>
	    /// <param name="asInline">A value indicating whether to export the
	    /// published binary data as an inline object.</param>
	    /// <returns>A relative path to the published binary data.</returns>
        public string Publish(byte[] value, bool asInline)
        {
	        ExceptionHelper.ThrowIfNull(value, nameof(value));

	        var httpContext = contextAccessor.HttpContext;
	        // A cookie can only be set during an HTTP request.
	        if (httpContext == null)
		        throw new InvalidOperationException();

	        var id = blobStorage.AddPublic(value);

	        var cookieName = GetCookieName(id);
	        var cookieValue = GetCookieValue(value);
	        // The cookie ties the link to the browser that asked for it; MaxAge limits how long
	        // the link works.
	        httpContext.Response.Cookies.Append(cookieName, cookieValue, 
		        new CookieOptions
		        {
			        MaxAge = TimeSpan.FromMinutes(1),
			        HttpOnly = true,
		        });

	        return linkGenerator.GetRelativePathByName("BlobsController.GetBlob",
		        new Api.GetBlobRequest
		        {
					Id = id,
					AsInline = asInline,
		        });
        }

        /// <summary>
        /// Gives the value once: a matching cookie is required, and the cookie and the stored value
        /// are then deleted.
        /// </summary>
        public byte[] GetPublished(string id)
        {
	        ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));

	        var httpContext = contextAccessor.HttpContext;
	        if (httpContext == null)
		        throw new InvalidOperationException();

	        var blob = blobStorage.GetPublic(id);
	        var cookieName = GetCookieName(id);
	        var cookieValue = GetCookieValue(blob);

	        var cookies = httpContext.Request.Cookies;
	        // A missing or wrong cookie gives the same not-found error as a missing blob.
	        if (!cookies.TryGetValue(cookieName, out var cookie) ||
		        cookieValue != cookie)
	        {
		        throw new ItemNotFoundException(Strings.ObjectNotExist);
	        }
	        
			// Delete runs only after the check passes, so a failed attempt does not use up the
			// link.
			httpContext.Response.Cookies.Delete(cookieName);
			
	        blobStorage.DeletePublic(id);
	        return blob;
        }

        private static string GetCookieName(string id) => 
	        "BlobId-" + id;

        /// <summary>
        /// Hex of the 64-bit FNV hash of the bytes, compared as an exact string.
        /// </summary>
        private static string GetCookieValue(byte[] value) => 
	        Fnv64.GetHash(value).ToString("X", CultureInfo.InvariantCulture);
    }
}
