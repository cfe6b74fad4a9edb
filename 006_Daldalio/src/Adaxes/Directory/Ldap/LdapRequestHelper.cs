/*
 * Sends LDAP directory requests with a retry loop driven by a caller-supplied error handler, and
 * provides helpers for building distinguished names and recognizing server-down errors. The
 * identifier-based overload resolves the port, takes a connection from the pool, delegates to the
 * connection-based overload and disposes the connection afterwards. The connection-based overloads
 * set referral chasing before each send and restore the previous value at the end.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Ldap
{
    internal static class LdapRequestHelper
    {
        /// <summary>
        /// Five minutes (days 0, hours 0, minutes 5, seconds 0).
        /// </summary>
        public static readonly TimeSpan DefaultClientTimeout = new TimeSpan(0, 0, 5, 0);

        public static DirectoryResponse SendDirectoryRequest(
            NtdsDirectoryIdentifier directoryId,
            ADS_AUTHENTICATION_ENUM authOptions,
            DirectoryRequest request,
            ReferralChasingOptions referralChasing,
            IDirectoryRequestErrorHandler errorHandler)
        {
            return SendDirectoryRequest(directoryId, authOptions, request, referralChasing, DefaultClientTimeout, errorHandler);
        }

        /// <summary>
        /// A DirectoryException from resolving, pooling or sending is converted into the exception
        /// built by DirectoryErrorExceptionBuilder for the target server. The connection is
        /// disposed on success and on failure alike.
        /// </summary>
        public static DirectoryResponse SendDirectoryRequest(
            NtdsDirectoryIdentifier directoryId,
            ADS_AUTHENTICATION_ENUM authOptions,
            DirectoryRequest request,
            ReferralChasingOptions referralChasing,
            TimeSpan clientTimeout,
            IDirectoryRequestErrorHandler errorHandler)
        {
            ILdapConnection connection = null;
            try
            {
                directoryId = DirectoryIdentifierPortResolver.Resolve(directoryId);
                connection = LdapConnectionPool.Instance.GetConnection(directoryId, authOptions, "LdapRequestHelper");
                return SendDirectoryRequest(connection, request, referralChasing, clientTimeout, errorHandler);
            }
            catch (DirectoryException e)
            {
                throw new DirectoryErrorExceptionBuilder(e, directoryId.Server).CreateException();
            }
            finally
            {
                connection?.Dispose();
            }
        }

        /// <summary>
        /// The loop makes up to five attempts. After each DirectoryException the handler either
        /// returns the request for the next attempt or returns null to stop. With a null handler
        /// the loop stops after the first failure. If the handler always returns a request, the
        /// fifth failure is the one thrown. Exceptions of other types leave the loop at once, and
        /// the finally block still restores the previous referral chasing setting.
        /// </summary>
        public static DirectoryResponse SendDirectoryRequest(
            ILdapConnection connection,
            DirectoryRequest request,
            ReferralChasingOptions referralChasing,
            TimeSpan clientTimeout,
            IDirectoryRequestErrorHandler errorHandler)
        {
            ReferralChasingOptions oldReferralChasing = connection.SessionOptions.ReferralChasing;
            try
            {
                const int maxRetryCount = 5;
                DirectoryException lastException = null;
                DirectoryRequest currentRequest = request;
                for (int retryNumber = 0; retryNumber < maxRetryCount; retryNumber++)
                {
                    try
                    {
                        // Set inside the loop, so every attempt on this connection uses the
                        // requested referral chasing.
                        connection.SessionOptions.ReferralChasing = referralChasing;
                        DirectoryResponse response = connection.SendRequest(currentRequest, clientTimeout);
                        return response;
                    }
                    catch (DirectoryException e)
                    {
                        lastException = e;
                        currentRequest = errorHandler?.HandleError(currentRequest, e);
                        if (currentRequest is null)
                        {
                            break;
                        }
                    }
                }

                throw lastException!;
            }
            finally
            {
                connection.SessionOptions.ReferralChasing = oldReferralChasing;
            }
        }

        /// <summary>
        /// Asynchronous form of the same retry loop; the cancellation token is passed to every
        /// send.
        /// </summary>
        public static async Task<DirectoryResponse> SendDirectoryRequestAsync(
            ILdapConnection connection,
            DirectoryRequest request,
            ReferralChasingOptions referralChasing,
            TimeSpan clientTimeout,
            IDirectoryRequestErrorHandler? errorHandler,
            CancellationToken cancellationToken)
        {
            ReferralChasingOptions oldReferralChasing = connection.SessionOptions.ReferralChasing;
            try
            {
                const int maxRetryCount = 5;
                DirectoryException? lastException = null;
                DirectoryRequest? currentRequest = request;

                for (int retryNumber = 0; retryNumber < maxRetryCount; retryNumber++)
                {
                    try
                    {
                        connection.SessionOptions.ReferralChasing = referralChasing;
                        DirectoryResponse response = await connection.SendRequestAsync(
                            currentRequest,
                            clientTimeout,
                            cancellationToken);
                        return response;
                    }
                    catch (DirectoryException ex)
                    {
                        lastException = ex;
                        currentRequest = errorHandler?.HandleError(currentRequest, ex);
                        if (currentRequest is null)
                        {
                            break;
                        }
                    }
                }

                throw lastException!;
            }
            finally
            {
                connection.SessionOptions.ReferralChasing = oldReferralChasing;
            }
        }

        /// <summary>
        /// Namespace and server roots map to an empty string. A SID path becomes "&lt;SID=hex&gt;"
        /// built from the binary SID. A DN path returns its DN, and any other path type returns the
        /// raw path.
        /// </summary>
        public static string ConvertToDistinguishedName(AdsPath adsPath)
        {
            switch (adsPath.PathType)
            {
                case AdsPathType.NamespaceRoot:
                case AdsPathType.ServerRoot:
                    return "";
                case AdsPathType.Sid:
                    Sid sid = adsPath.Sid;
                    byte[] sidBytes = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(sidBytes, 0);
                    return "<SID=" + Transform.ToHexString(sidBytes) + ">";
                case AdsPathType.DN:
                    return adsPath.DN;
            }
            return adsPath.Path;
        }

        /// <summary>
        /// A DirectoryOperationException with a response counts as server down only when its result
        /// code is Unavailable. An LdapException counts when its error code is 81 or 52. Every
        /// other case, including a DirectoryOperationException without a response, returns false.
        /// </summary>
        internal static bool IsServerDownException(DirectoryException exception)
        {
            const int ldapUnavailable = 52;
            const int ldapServerDown = 81;

            DirectoryOperationException? doe = exception as DirectoryOperationException;
            LdapException? le = exception as LdapException;
            if (doe is { Response: { } })
            {
                return doe.Response.ResultCode == ResultCode.Unavailable;
            }
            else if (le is not null)
            {
                return le.ErrorCode == ldapServerDown ||
                    le.ErrorCode == ldapUnavailable;
            }
            return false;
        }
    }
}
