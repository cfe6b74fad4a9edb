using System.Web;

namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Abstracts class <see cref="System.Web.HttpResponse"/>
	/// to enable testing of the objects
	/// are used <see cref="System.Web.HttpResponse"/> in
	/// construction <see cref="HttpContext"/>.
	/// </summary>
	public interface IHttpResponse {
		/// <summary>
		/// Gets or sets the HTTP MIME type of the output stream.
		/// </summary>
		string ContentType { get; set; }

		/// <summary>
		/// Gets the collection of response cookies sent to the client.
		/// </summary>
		HttpCookieCollection Cookies { get; }

		/// <summary>
		/// Gets an http value indicating whether request is being redirected.
		/// </summary>
		bool IsRequestBeingRedirected { get; }

		/// <summary>
		/// Adds an HTTP header to the output stream.
		/// </summary>
		/// <param name="name">The name of the HTTP header to add to the output stream.</param>
		/// <param name="value">The value of the HTTP header.</param>
		void AddHeader( string name, string value );

		/// <summary>
		/// Writes binary data to the HTTP output stream.
		/// </summary>
		/// <param name="buffer">An array of bytes to send to the client.</param>
		void BinaryWrite( byte[] buffer );

		/// <summary>
		/// Clears all content output from the buffer stream.
		/// </summary>
		void ClearContent();

		/// <summary>
		/// Sends all currently buffered output to the client
		/// and stops execution of the request.
		/// </summary>
		void End();

		/// <summary>
		/// Clears all headers from the current response.
		/// </summary>
		void ClearHeaders();

		/// <summary>
		/// Redirects a client to a new URL.
		/// </summary>
		/// <param name="url">A string that represents the target location.</param>
		void Redirect( string url );

		/// <summary>
		/// Redirects a client to a new URL.
		/// Specifies whether to terminate execution of the current page.
		/// </summary>
		/// <param name="url">A string that represents the target location.</param>
		/// <param name="endResponse">
		/// Whether to terminate execution of the current page.
		/// </param>
		void Redirect( string url, bool endResponse );
	}
}
