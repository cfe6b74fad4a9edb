using System.Collections;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Security;

namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Encapsulates the contextual information for HTTP requests
	/// through <see cref="Request"/>, <see cref="Response"/>, <see cref="Cache"/>,
	/// <see cref="Session"/>, <see cref="Items"/> and <see cref="CurrentUser"/> properties.
	/// </summary>
	public interface IHttpContext {
		/// <summary>
		/// Gets the object for storing and retrieving resources.
		/// </summary>
		ICache Cache { get; }

		/// <summary>
		/// Gets the authentication user identifier for the current request.
		/// </summary>
		UserIdentity CurrentUser { get; }

		/// <summary>
		/// Gets a key-value collection that you can use to organize
		/// and share data between a module and a handler during an HTTP request.
		/// </summary>
		IDictionary Items { get; }

		/// <summary>
		/// Gets the HTTP request for the current HTTP context.
		/// </summary>
		IHttpRequest Request { get; }

		/// <summary>
		/// Gets the HTTP response for the current HTTP context.
		/// </summary>
		IHttpResponse Response { get; }

		/// <summary>
		/// Gets session-state values and variables for the current session.
		/// </summary>
		IDictionary Session { get; }
	}
}
