/*
 * Answers an SPML list-targets request with the configured targets. ExecuteImpl runs its checks in
 * order: request type, validity, execution mode and profile. Each rejection goes out through
 * CreateFailureResponse as a ListTargetsResponse that carries the request id. Only after all
 * checks pass does it read the targets from the SpmlTargetsInfo singleton.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.SpmlWebService.Configuration;
    using Daldalio.Adaxes.SpmlWebService.Resources;
    using Daldalio.Spml2Library.Messages;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Profiles.Dsml;
    using Daldalio.Spml2Library.Utils;

    public class ListTargetsRequestExecutor : BaseExecutor
    {
        protected override Response ExecuteImpl(Request request)
        {
            var listTargetsRequest = request as ListTargetsRequest;
            // A request of any other type yields null rather than a failure response.
            if (listTargetsRequest == null)
            {
                return null;
            }

            if (!listTargetsRequest.IsValid())
            {
                return CreateFailureResponse(ErrorCode.MalformedRequest, null, listTargetsRequest.RequestId);
            }

            if (listTargetsRequest.ExecutionMode == ExecutionMode.Asynchronous)
            {
                return CreateFailureResponse(ErrorCode.UnsupportedExecutionMode, null, listTargetsRequest.RequestId);
            }

            // A request that names no profile is accepted, while one that names a profile must
            // equal the configured profile.
            if (listTargetsRequest.Profile != null && !SpmlTargetsInfo.Profile.Equals(listTargetsRequest.Profile))
            {
                return CreateFailureResponse(ErrorCode.UnsupportedProfile, null, listTargetsRequest.RequestId);
            }

            var targets = SpmlTargetsInfo.Instance.GetTargets();

            // An empty target list is reported as a custom error with a message rather than as an
            // empty success.
            if (targets.Count == 0)
            {
                return CreateFailureResponse(ErrorCode.CustomError, Strings.ErrorNoTargetsAreAvailable, listTargetsRequest.RequestId);
            }

            return new ListTargetsResponse(targets, listTargetsRequest.RequestId);
        }

        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new ListTargetsResponse(errorCode, errorMessage, requestId);
        }
    }
}
