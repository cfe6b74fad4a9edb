/*
 * Immutable holder pairing a caller ID string with a flag for whether to verify it.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class CallerIdOptions(bool verifyCallerId, string callerId)
{
    public bool VerifyCallerId { get; } = verifyCallerId;

    public string CallerId { get; } = callerId;
}
