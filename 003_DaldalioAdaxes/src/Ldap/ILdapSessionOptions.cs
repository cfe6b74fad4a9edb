/*
 * Mirrors the settings of the System.DirectoryServices.Protocols LdapSessionOptions class, such as
 * protocol version, signing, sealing, SSL, referral chasing and keep-alive pings, so they can be
 * read and changed through ILdapConnection.SessionOptions.
 */
using System;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Ldap
{
    public interface ILdapSessionOptions
    {
        bool AutoReconnect { get; set; }
        string DomainName { get; set; }
        string HostName { get; set; }
        bool HostReachable { get; }
        LocatorFlags LocatorFlag { get; set; }
        TimeSpan PingKeepAliveTimeout { get; set; }
        int PingLimit { get; set; }
        TimeSpan PingWaitTimeout { get; set; }
        int ProtocolVersion { get; set; }
        QueryClientCertificateCallback QueryClientCertificate { get; set; }
        ReferralCallback ReferralCallback { get; set; }
        ReferralChasingOptions ReferralChasing { get; set; }
        int ReferralHopLimit { get; set; }
        bool RootDseCache { get; set; }
        string SaslMethod { get; set; }
        bool Sealing { get; set; }
        bool SecureSocketLayer { get; set; }
        object SecurityContext { get; }
        TimeSpan SendTimeout { get; set; }
        bool Signing { get; set; }
        SecurityPackageContextConnectionInformation SslInformation { get; }
        int SspiFlag { get; set; }
        bool TcpKeepAlive { get; set; }
        /// <summary>
        /// The callback receives the server's certificate during the SSL or TLS handshake;
        /// returning true accepts the certificate and returning false rejects the connection.
        /// </summary>
        VerifyServerCertificateCallback VerifyServerCertificate { get; set; }
    }
}
