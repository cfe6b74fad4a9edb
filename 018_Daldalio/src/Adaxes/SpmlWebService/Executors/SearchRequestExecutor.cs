/*
 * Accepts a SearchRequest, logs it, and returns a SearchResponse with null in both leading
 * arguments and the request id. No directory query is made.
 */
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Search;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Adaxes.SpmlWebService.Executors;

public class SearchRequestExecutor : BaseExecutor
{
	#region Protected: methods

	protected override Response ExecuteImpl(Request request)
	{
		SearchRequest concrete = request as SearchRequest;

		if (concrete == null)
		{
			// Null marks other request types as not handled here.
			return null;
		}

		SpmlLogger.Debug(Spml2Library.Utils.MessageType.Information, "Handle search request.");

		return new SearchResponse(null, null, request.RequestId);
	}

	/// <summary>
	/// Makes failures built for this executor into SearchResponse objects.
	/// </summary>
	protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
	{
		return new SearchResponse(errorCode, errorMessage, requestId);
	}

	#endregion
}
