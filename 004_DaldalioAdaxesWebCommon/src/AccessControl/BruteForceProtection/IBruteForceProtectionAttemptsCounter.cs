/*
 * Contract for counting authentication attempts keyed by AuthenticationParameters, recording the
 * host address on each increment and returning a requested number of addresses.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public interface IBruteForceProtectionAttemptsCounter
    {
        int AttemptKeysCount { get; }

        void IncrementCounter(
            AuthenticationParameters authenticationParameters,
            string hostAddress);

        void ResetCounter(AuthenticationParameters authenticationParameters);

        int GetAttemptCount(AuthenticationParameters authenticationParameters);

        string[] GetTopAttemptAddresses(int count);
    }
}
