using System.Collections.Specialized;
using System.Web;

namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Abstracts class <see cref="System.Web.HttpRequest"/>
	/// to enable testing of the objects
	/// are used <see cref="System.Web.HttpRequest"/> in
	/// construction <see cref="HttpContext"/>.
	/// </summary>
	public interface IHttpRequest {
		/// <summary>
		/// Gets the Adaxes Web Interface application root as a virtual path.
		/// </summary>
		string ApplicationPath { get; }

		/// <summary>
		/// Gets the virtual path of the current executing page.
		/// </summary>
		string AppRelativeCurrentExecutionFilePath { get; }

		/// <summary>
		/// Gets information about the requesting client's browser capabilities.
		/// </summary>
		HttpBrowserCapabilities Browser { get; set; }

		/// <summary>
		/// Gets the collection of cookies sent by the client.
		/// </summary>
		HttpCookieCollection Cookies { get; }

		/// <summary>
		/// Gets the physical file system path
		/// of the currently executing server application's root directory.
		/// </summary>
		string PhysicalApplicationPath { get; }

		/// <summary>
		/// Gets the raw URL of the current request.
		/// </summary>
		string RawUrl { get; }

		/// <summary>
		/// Gets the collection of HTTP query string variables.
		/// </summary>
		NameValueCollection QueryString { get; }

		/// <summary>
		/// Gets the DNS name of the remote client.
		/// </summary>
		string UserHostName { get; }

		/// <summary>
		/// Gets the IP host address of the remote client.
		/// </summary>
		string UserHostAddress { get; }
	}
}
