/*
 * Holds a reset-MFA operation's choices: whether to reset in Microsoft 365, and which
 * authentication applications to reset.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Api;

using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.Api;

public class ResetMfaRequest : DirectoryObjectOperationRequest
{
    public bool ResetInM365 { get; set; }

    public AuthApplication[]? AppsInAdaxesToReset { get; set; }
}
