using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Key of a container entry kept for one session of one user: the session ID paired with the
    /// SID of the authenticated user, so users sharing a session ID never share an entry.
    /// </summary>
    public sealed class UserSpecificContainerKey
    {
        private readonly string sessionId;
        private readonly Sid userSid;

        public UserSpecificContainerKey(string sessionId, IUserPrincipal principal)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sessionId, nameof(sessionId));
            ExceptionHelper.ThrowIfNull(principal, nameof(principal));

            this.sessionId = sessionId;
            this.userSid = principal.AccountInfo.ObjectSid;
        }

        public override string ToString() => $"{this.sessionId}:{this.userSid}";
    }
}
