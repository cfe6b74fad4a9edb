/*
 * Identifies a calling client by host DNS name, user name, process id and AppDomain id, and turns
 * that identity into a pipe-separated string and back. Current is built once from the running
 * process and ToString produces the text form. Parse rebuilds an instance from that text. Matches
 * compares two identities, treating a null user or a zero id on the compared side as a wildcard.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

using Interop = Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// Represents the identifier of the client's context.
    /// <para>
    /// The client's context is the client host, a process running on the client host and
    /// a user in whose behalf the process performs operations.
    /// </para>
    /// </summary>
    [Serializable]
    internal class ClientContextId
    {
        #region constructors

        public ClientContextId()
        {
            dnsHostName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;

            // The user-principal-name format can throw Win32Exception, and the SAM-compatible form
            // is then used instead; a failure of that second call is not caught here.
            try
            {
                userPrincipalName = Interop.SafeNativeMethods.GetUserName(Interop.ExtendedNameFormat.UserPrincipal);
            }
            catch (Win32Exception)
            {
                userPrincipalName = Interop.SafeNativeMethods.GetUserName(Interop.ExtendedNameFormat.SamCompatible);
            }

            processId = Process.GetCurrentProcess().Id;
            domainId = AppDomain.CurrentDomain.Id;
        }

        /// <summary>
        /// Only the host name is required. The user may be null and the ids may be zero, which
        /// Matches treats as wildcards when this instance is the argument.
        /// </summary>
        public ClientContextId(string dnsHostName, string userPrincipalName, int processId, int domainId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(dnsHostName, "dnsHostName");

            this.dnsHostName = dnsHostName;
            this.userPrincipalName = userPrincipalName;
            this.processId = processId;
            this.domainId = domainId;
        }

        #endregion

        #region properties

        public string DnsHostName
        {
            get { return dnsHostName; }
        }

        public string UserPrincipalName
        {
            get { return userPrincipalName; }
        }

        public int ProcessId
        {
            get { return processId; }
        }

        public int DomainId
        {
            get { return domainId; }
        }

        /// <summary>
        /// Created once, on first use of the type, so every later read returns the same identity
        /// for the process.
        /// </summary>
        public static ClientContextId Current { get; } = new ClientContextId();

        #endregion

        #region Equals/Matches

        /// <summary>
        /// Yields Version|host|user|pid|domainId with invariant digits, e.g. 1|HOST|USER|4120|1;
        /// Parse expects exactly this layout.
        /// </summary>
        public override string ToString()
        {
            return string.Join("|", new[]
                {
                    Convert.ToString(Version, CultureInfo.InvariantCulture),
                    dnsHostName,
                    userPrincipalName,
                    Convert.ToString(processId, CultureInfo.InvariantCulture),
                    Convert.ToString(domainId, CultureInfo.InvariantCulture)
                }
            );
        }

        /// <summary>
        /// Host names must match ignoring case. A null user, a zero process id or a zero domain id
        /// in other matches any value here, so the check is not symmetric: an other of HOST with
        /// null user and zero ids matches every context on HOST.
        /// </summary>
        public bool Matches(ClientContextId other)
        {
            if (other == null) throw new ArgumentNullException("other");

            if (!StringComparer.OrdinalIgnoreCase.Equals(dnsHostName, other.dnsHostName)) return false;

            if (!StringComparer.OrdinalIgnoreCase.Equals(userPrincipalName, other.userPrincipalName) &&
                other.userPrincipalName != null) return false;

            if (processId != other.processId && other.processId != 0) return false;

            return domainId == other.domainId || other.domainId == 0;
        }

        public bool Matches(object other)
        {
            if (other == null) throw new ArgumentNullException("other");

            var otherContextId = other as ClientContextId;
            if (otherContextId != null) return Matches(otherContextId);

            var otherString = other as string;
            if (otherString != null) return StringComparer.OrdinalIgnoreCase.Equals(ToString(), otherString);

            // An int is compared with the hash code of this instance's string form.
            return other is int && ToString().GetHashCode() == (int)other;
        }

        #endregion

        /// <summary>
        /// A field containing '|' gives more than five tokens and is rejected. A wrong version
        /// token, an empty user, a non-numeric id or an empty host (rejected by the constructor)
        /// all end in an ArgumentException whose inner exception holds the original failure.
        /// </summary>
        public static ClientContextId Parse(string clientContext)
        {
            if (clientContext == null) throw new ArgumentNullException("clientContext");

            try
            {
                string[] tokens = clientContext.Split(new[] { '|' });

                if (tokens.Length != 5 || tokens[0] != Convert.ToString(Version, CultureInfo.InvariantCulture) ||
                    string.IsNullOrEmpty(tokens[2]))
                {
                    throw new FormatException();
                }
                
                return new ClientContextId(tokens[1], tokens[2],
                    int.Parse(tokens[3], CultureInfo.InvariantCulture),
                    int.Parse(tokens[4], CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture,
                        RemotingStrings.ErrorInvalidClientContextStringTemplate, clientContext),
                    "clientContext", e);
            }
        }

        private string dnsHostName;
        private string userPrincipalName;
        private int processId;
        private int domainId;

        private const int Version = 1;
    }
}
