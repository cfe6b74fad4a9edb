/*
 * Creates and tracks directory value editing sessions for their owners. Each session sits in an
 * expiring container under a key made from the owner's SID and the session id. CreateSession takes
 * the SID from the directory object's access token. GetSession and RemoveSession rebuild the key
 * from the caller's logon session SID, so a caller reaches only sessions created under the same
 * SID. The container limits each SID's session count, and the session is disposed when the
 * container notifies its removal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using Daldalio.Remoting;

#nullable enable

namespace Daldalio.Adaxes.Directory.EditValues
{
    public class EditDirectoryValuesSessionProvider : MarshalByRefObjectBase, IEditDirectoryValuesSessionProvider
    {
        public Task<IEditDirectoryValuesSession> CreateSession(CreateSessionParams parameters)
        {
            ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));

            if (parameters.DirectoryObject == null)
            {
                throw new ArgumentException(string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorPropertyNotSetTemplate,
                    "DirectoryObject"));
            }

            // The directory object must be an IAdmObject with a client context, or the cast or
            // GetTrusteeSid throws before any session exists.
            Sid sid = GetTrusteeSid((IAdmObject)parameters.DirectoryObject);

            var session = new EditDirectoryValuesSession(parameters);

            var holder = new SessionHolder(session, sid);

            // The container can throw here when this SID already has its limit of sessions, and
            // then the new session is not stored.
            sessions.Add(holder);

            return Task.FromResult((IEditDirectoryValuesSession)session);
        }

        public async Task<IEditDirectoryValuesSession> GetSession(
            string id,
            IAdmLogonSession logonSession)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
            ExceptionHelper.ThrowIfNull(logonSession, nameof(logonSession));

            var holder = await GetSessionHolder(id, logonSession);

            // An expired session may still be in the container until cleanup runs, so expiry is
            // checked here and reported as not found.
            if (holder == null || holder.IsExpired)
            {
                throw new SessionNotFoundException();
            }

            return holder.Session;
        }

        public async Task RemoveSession(string id, IAdmLogonSession logonSession)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
            ExceptionHelper.ThrowIfNull(logonSession, nameof(logonSession));

            var holder = await GetSessionHolder(id, logonSession);

            // An unknown or foreign id is ignored without an error.
            if (holder == null)
            {
                return;
            }

            sessions.Remove(holder.Key);
        }

        private async Task<SessionHolder?> GetSessionHolder(string id, IAdmLogonSession logonSession)
        {
            // The caller must pass the concrete AdmLogonSession, because its inner session
            // supplies the client SID for the key.
            var implLogonSession = (AdmLogonSession)logonSession;
            string key = BuildKey(id, implLogonSession.InnerSession.ClientSid);

            if (!sessions.TryGet(key, out SessionHolder? holder))
            {
                // Random.Next excludes the upper bound, so a miss waits 200 to 799 ms, and a hit
                // returns without waiting.
                await Task.Delay(random.Next(200, 800)); // avoid timing attacks
                return null;
            }

            return holder!;
        }

        private static Sid GetTrusteeSid(IAdmObject directoryObject)
        {
            if (directoryObject.ObjectInfo.ClientContext == null)
            {
                throw new ArgumentException(AdsiStrings.ErrorNoClientContext);
            }

            return directoryObject.ObjectInfo.ClientContext.AccessToken.UserSid;
        }

        /// <summary>
        /// For example, a SID string S and a session id X give the key "S-X".
        /// </summary>
        private static string BuildKey(string sessionId, Sid userSid) =>
            userSid.ToString() + "-" + sessionId;        

        private class SessionHolder : ITempItemHolder, ITempItemOnRemove
        {
            public SessionHolder(EditDirectoryValuesSession session, Sid trusteeSid)
            {
                this.session = session;
                this.trusteeSid = trusteeSid;
            }

            /// <summary>
            /// A session counts as expired only once its expiry time is strictly earlier than the
            /// current UTC time.
            /// </summary>
            public bool IsExpired => session.ExpiresAtUtc < DateTime.UtcNow;

            public string Key => BuildKey(session.Id, trusteeSid);

            public void NotifyRemove()
            {
                session.Dispose();
            }

            public EditDirectoryValuesSession Session => session;

            public Sid TrusteeSid => trusteeSid;

            private readonly EditDirectoryValuesSession session;
            private readonly Sid trusteeSid;
        }

        private class SessionContainer : TempItemContainer<SessionHolder>
        {
            internal SessionContainer(TimeSpan cleanupPeriod) : base(cleanupPeriod)
            {
            }

            protected override int AdditionalCheckCountLimit => additionalCheckCountLimit;

            protected override void CheckNewItem(
                SessionHolder newItemHolder,
                ICollection<SessionHolder> currentItems)
            {
                // Counts the existing holders with the new holder's SID and throws as soon as the
                // count reaches trusteeSessionLimit. With the limit of 100, the hundredth match
                // found rejects the new session.
                int userUsage = 0;

                foreach (var holder in currentItems)
                {
                    if (holder.TrusteeSid.Equals(newItemHolder.TrusteeSid))
                    {
                        ++userUsage;

                        if (userUsage >= trusteeSessionLimit)
                        {
                            throw new Adsi.ComExceptionBuilder(
                                Interop.ComHresult.FromWin32(0x200E), null)
                                    .CreateException();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passed to the container as its cleanup period.
        /// </summary>
        private readonly static TimeSpan cleanupInterval = TimeSpan.FromMinutes(1);
        private static int trusteeSessionLimit = 100;
        private static int additionalCheckCountLimit = 10000;
        
        /// <summary>
        /// Shared by all calls on this provider instance. It holds every live session and applies
        /// the per-SID limit.
        /// </summary>
        private readonly SessionContainer sessions = new SessionContainer(cleanupInterval);
        private readonly Random random = new Random(DateTime.Now.Millisecond);
    }
}
