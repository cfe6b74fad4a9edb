/*
 * Sends LDAP DirectoryRequests with retries and error translation. The simplest overload adds a
 * five-minute timeout. The directory overload borrows a connection from LdapConnectionPool, always
 * disposes it, and turns DirectoryException into the builder's exception for that server. The
 * connection overload sets referral chasing, makes up to five attempts in which an error handler
 * may rewrite or abandon the request, and restores the previous referral setting afterwards. When
 * a failed search looks like a server outage, a thread-pool job probes the server's RootDSE and
 * marks the server down if that probe fails. A separate helper turns an AdsPath into the name
 * string used in requests.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Runtime.InteropServices;
using System.Threading;

using Daldalio.Lorverio.Interop.Adsi;
using Daldalio.Lorverio.Directory;
using Daldalio.Lorverio.Directory.ServerInfo;
using Daldalio.Lorverio.Resources;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Adsi
{
    internal static class LdapRequestHelper
    {
        /// <summary>
        /// Five minutes; used by the overload that takes no timeout.
        /// </summary>
        public static readonly TimeSpan DefaultClientTimeout = new TimeSpan(0, 5, 0);

        #region SendDirectoryRequest

        public static DirectoryResponse SendDirectoryRequest(
            NtdsDirectoryIdentifier directoryId,
            ADS_AUTHENTICATION_ENUM authOptions,
            DirectoryRequest request,
            ReferralChasingOptions referralChasing,
            IDirectoryRequestErrorHandler errorHandler)
        {
            return SendDirectoryRequest(directoryId, authOptions, request, referralChasing, DefaultClientTimeout, errorHandler);
        }

        public static DirectoryResponse SendDirectoryRequest(NtdsDirectoryIdentifier directoryId,
            ADS_AUTHENTICATION_ENUM authOptions, DirectoryRequest request, ReferralChasingOptions referralChasing,
            TimeSpan clientTimeout, IDirectoryRequestErrorHandler errorHandler)
        {
            ILdapConnection connection = null;
            try
            {
                // The connection is disposed in the finally block whether the send succeeds or
                // fails.
                connection = LdapConnectionPool.Instance.GetConnection(directoryId,
                    authOptions, "LdapRequestHelper");
                return SendDirectoryRequest(connection, request, referralChasing, clientTimeout, errorHandler);
            }
            catch (DirectoryException error)
            {
                // Covers the final error rethrown by the connection overload and adds the server
                // name to the translated exception.
                ComExceptionBuilder builder = new DirectoryErrorExceptionBuilder(error, directoryId.Server);
                throw builder.CreateException();
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        public static DirectoryResponse SendDirectoryRequest(ILdapConnection connection, DirectoryRequest request,
            ReferralChasingOptions referralChasing, TimeSpan clientTimeout, IDirectoryRequestErrorHandler errorHandler)
        {
            // Saved so the finally block can leave the connection's referral setting as it was
            // found, even after a successful return.
            ReferralChasingOptions prevReferralChasing = connection.SessionOptions.ReferralChasing;
            try
            {
                const int numberOfAttempts = 5;
                DirectoryException directoryException = null;
                DirectoryRequest localRequest = request;
                // At most five sends. Each pass either returns a response or records the error, so
                // once the loop ends directoryException is never null.
                for (int counter = 0; counter < numberOfAttempts; counter++)
                {
                    try
                    {
                        // Reassigned before every attempt.
                        connection.SessionOptions.ReferralChasing = referralChasing;
                        return connection.SendRequest(localRequest, clientTimeout);
                    }
                    catch (DirectoryException error)
                    {
                        directoryException = error;
                        if (errorHandler != null)
                        {
                            // The handler returns the request to retry, possibly changed, or null
                            // to stop. Without a handler, the first failure ends the loop.
                            localRequest = errorHandler.HandleError(localRequest, error);
                        }
                        else
                        {
                            localRequest = null;
                        }
                        if (localRequest == null)
                        {
                            break;
                        }
                    }
                }

                // Only searches trigger the outage check. It runs on the thread pool so that the
                // RootDSE probe does not delay the caller.
                if (request is SearchRequest && IsServerDownException(directoryException))
                {
                    ThreadPool.QueueUserWorkItem(MarkServerAsDown, connection.Directory);
                }

                // Rethrows the error from the last attempt.
                throw directoryException;
            }
            finally
            {
                connection.SessionOptions.ReferralChasing = prevReferralChasing;
            }
        }
        #endregion

        public static string ConvertToDistingushedName(AdsPath adsPath)
        {
            switch (adsPath.PathType)
            {
                case AdsPathType.Wi2k3:
                case AdsPathType.DrsObjGuid:
                    // GUID-based and plain Wi2k3 paths produce an empty string here.
                    return "";

                case AdsPathType.DrsObjSid:
                    Sid sid = adsPath.Sid;
                    // The buffer is sized to BinaryLength so that GetBinaryForm fills it exactly.
                    byte[] buffer = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(buffer, 0);
                    // Produces the "<SID=...>" form, using the hex text of the binary SID.
                    return "<SID=" + Transform.ToHexString(buffer) + ">";

                case AdsPathType.Wi2k3DN:
                    return adsPath.DN;
            }

            // Any other path type falls back to the full path string.
            return adsPath.Path;
        }

        internal static bool IsServerDownException(DirectoryException exception)
        {
            DirectoryOperationException operationException = exception as DirectoryOperationException;
            LdapException ldapException = exception as LdapException;
            // An operation exception that carries a response is judged by its Unavailable result
            // code and an LdapException by its native error code; anything else, including null,
            // counts as not down.
            if (operationException != null && operationException.Response != null)
            {
                return operationException.Response.ResultCode == ResultCode.Unavailable;
            }
            else if (ldapException != null)
            {
                // 81, "Can not contact LDAP server."
                // 52, "The server is unavailable."
                return (ldapException.ErrorCode == 81 || ldapException.ErrorCode == 52);
            }
            return false;
        }
        /// <summary>
        /// Background method used to mark HA DC as down. One and only parameter
        /// must be NtdsDirectoryIdentifier instance.
        /// </summary>
        /// <param name="state">Must be NtdsDirectoryIdentifier instance.</param>
        private static void MarkServerAsDown(object state)
        {
            NtdsDirectoryIdentifier directoryId = (NtdsDirectoryIdentifier)state;
            try
            {
                try
                {
                    // Probes the server. A COMException is taken to mean the server is down;
                    // success leaves its status unchanged.
                    NtdsRootDse.GetRootDse(directoryId);
                }
                catch (COMException) //server is down
                {
                    ServerInfoFactory.MarkServerAsDown(directoryId);
                }
            }
            catch (Exception error)
            {
                // Any other failure, including one raised while marking the server, is logged
                // rather than thrown, because an unhandled exception on a thread-pool thread ends
                // the process.
                BackgroundThreadException backgroundThreadError = new BackgroundThreadException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorCheckServerDownTemplate, directoryId.Server), error);
                Logger.Log(
                    MessageType.Error, backgroundThreadError);
            }
        }
    }
}
