using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents an object that can handle <see cref="DirectoryException"/> raised by <see cref="DirectoryConnection"/>.
	/// </summary>
	/// <remarks>
	/// The idea of the handler is to analyze the error and construct a new request for
	/// <see cref="DirectoryConnection"/> to send to the server if possible.
	/// </remarks>
	public interface IDirectoryRequestErrorHandler
	{
		/// <summary>
		/// Called by the <see cref="DirectoryConnection"/> when it cannot send the errorRequest to the server.
		/// If the method returns a new request that <b>is not the same instance</b> as errorRequest, the DirectoryConnection will try to send it to the server.
		/// </summary>
		/// <param name="errorRequest">DirectoryRequest generating error</param>
		/// <param name="exception">DirectoryException the connection could not handle.</param>
		/// <returns>new DirectoryRequest to send to the server or null.</returns>
		DirectoryRequest HandleError(DirectoryRequest errorRequest, DirectoryException exception);
	}
}
