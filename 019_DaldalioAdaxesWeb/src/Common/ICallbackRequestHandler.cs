namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Represents a handler for asynchronous callback requests.
	/// </summary>
	public interface ICallbackRequestHandler {
		/// <summary>
		/// Reintialize the handler.
		/// </summary>
		void Init();

		/// <summary>
		/// Processes the asynchronous request.
		/// </summary>
		/// <param name="request">The request to process.</param>
		/// <param name="context">The current context.</param>
		/// <returns>The result of request processing or null.</returns>
		object ProcessRequest( CallbackRequest request, IHttpContext context );
	}
}
