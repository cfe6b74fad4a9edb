using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Encapsulates construction of the LDAP connection object.
/// </summary>
public class LdapConnectionBuilder
{
    /// <summary>
    /// Each builder wraps exactly one connection, and Build returns that same instance, so options
    /// set after Build still change the returned connection.
    /// </summary>
    private readonly LdapConnection connection;

    /// <summary>
    /// Initializes a new instance of the <see cref="LdapConnectionBuilder"/> class with the specified server.
    /// </summary>
    /// <param name="server">The server to which the connection should be established.</param>
    public LdapConnectionBuilder(string server)
    {
        this.connection = new (server);
        // Every constructor calls this last, so each built connection verifies server certificates
        // and has AutoBind turned on unless the caller changes it later.
        this.ConfigureCertificateValidation();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LdapConnectionBuilder"/> class with the specified directory identifier.
    /// </summary>
    /// <param name="identifier">The directory identifier for specifying the directory server.</param>
    public LdapConnectionBuilder(LdapDirectoryIdentifier identifier)
    {
        this.connection = new (identifier);
        this.ConfigureCertificateValidation();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LdapConnectionBuilder"/> class with the specified directory identifier and credentials.
    /// </summary>
    /// <param name="identifier">The directory identifier for specifying the directory server.</param>
    /// <param name="credential">The credentials for authentication.</param>
    public LdapConnectionBuilder(LdapDirectoryIdentifier identifier, NetworkCredential credential)
    {
        this.connection = new (identifier, credential);
        this.ConfigureCertificateValidation();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LdapConnectionBuilder"/> class with the specified directory identifier,
    /// credentials, and authentication type.
    /// </summary>
    /// <param name="identifier">The directory identifier for specifying the directory server.</param>
    /// <param name="credential">The credentials for authentication.</param>
    /// <param name="authType">The authentication type.</param>
    public LdapConnectionBuilder(LdapDirectoryIdentifier identifier, NetworkCredential credential, AuthType authType)
    {
        this.connection = new (identifier, credential, authType);
        this.ConfigureCertificateValidation();
    }

    /// <summary>
    /// Builds the LDAP connection object with the specified options.
    /// </summary>
    /// <returns>The constructed LDAP connection.</returns>
    public LdapConnection Build() => this.connection;

    /// <summary>
    /// Sets the AutoBind option for the LDAP connection.
    /// </summary>
    /// <param name="autoBind">Whether to automatically bind to the LDAP server.</param>
    public LdapConnectionBuilder AutoBind(bool autoBind)
    {
        this.connection.AutoBind = autoBind;
        return this;
    }

    /// <summary>
    /// Sets the timeout for the LDAP connection.
    /// </summary>
    /// <param name="timeout">The timeout for the LDAP connection.</param>
    public LdapConnectionBuilder Timeout(TimeSpan timeout)
    {
        this.connection.Timeout = timeout;
        return this;
    }

    /// <summary>
    /// Sets the referral chasing options for the LDAP connection.
    /// </summary>
    /// <param name="referralChasingOptions">The options for referral chasing.</param>
    public LdapConnectionBuilder ReferralChasing(ReferralChasingOptions referralChasingOptions)
    {
        this.connection.SessionOptions.ReferralChasing = referralChasingOptions;
        return this;
    }

    /// <summary>
    /// Sets the referral callback for the LDAP connection.
    /// </summary>
    /// <param name="referralCallback">The referral callback.</param>
    public LdapConnectionBuilder ReferralCallback(ReferralCallback referralCallback)
    {
        this.connection.SessionOptions.ReferralCallback = referralCallback;
        return this;
    }

    /// <summary>
    /// Sets the locator flags for the LDAP connection.
    /// </summary>
    /// <param name="locatorFlags">The locator flags.</param>
    public LdapConnectionBuilder LocatorFlag(LocatorFlags locatorFlags)
    {
        this.connection.SessionOptions.LocatorFlag = locatorFlags;
        return this;
    }

    /// <summary>
    /// Sets whether to use root DSE caching for the LDAP connection.
    /// </summary>
    /// <param name="rootDseCache">Whether to use root DSE caching.</param>
    public LdapConnectionBuilder RootDseCache(bool rootDseCache)
    {
        this.connection.SessionOptions.RootDseCache = rootDseCache;
        return this;
    }

    private void ConfigureCertificateValidation()
    {
        this.connection.SessionOptions.VerifyServerCertificate = VerifyServerCertificate;
        // Returning null means no client certificate is ever offered when the server asks for one.
        this.connection.SessionOptions.QueryClientCertificate = (con, bytes) => null;
        // This default can be overridden with AutoBind(false), because the fluent setters run
        // after construction.
        this.connection.AutoBind = true;
    }

    /// <summary>
    /// Acceptance depends on whether the certificate chain can be built and, when the connection
    /// names its servers, whether the certificate matches one of those host names.
    /// </summary>
    internal static bool VerifyServerCertificate(LdapConnection connection, X509Certificate certificate)
    {
        // A missing certificate is rejected rather than accepted.
        if (certificate == null)
            return false;

        using var serverCertificate = new X509Certificate2(certificate);
        if (connection?.Directory is LdapDirectoryIdentifier identifier && identifier.Servers is { Length: > 0 } servers
            && !servers.Any(server => !string.IsNullOrEmpty(server) && MatchesHostname(serverCertificate, StripPort(server))))
            return false;

        using var chain = new X509Chain();
        // Build uses the chain's default policy, which includes revocation checking, so a
        // certificate whose revocation status cannot be determined may fail here even when it is
        // otherwise valid.
        return chain.Build(serverCertificate);
    }

    private static string StripPort(string server)
    {
        var index = server.LastIndexOf(':');
        return index > 0 && server.IndexOf(':') == index ? server[..index] : server;
    }

#if NET
    private static bool MatchesHostname(X509Certificate2 certificate, string host) => certificate.MatchesHostname(host);
#else
    /// <summary>
    /// net48 lacks X509Certificate2.MatchesHostname: compares the DNS names and IP addresses of the subject
    /// alternative name extension (else the common name), where a leading "*." stands for one label.
    /// </summary>
    private static bool MatchesHostname(X509Certificate2 certificate, string host)
    {
        var names = new List<string>();
        var san = certificate.Extensions["2.5.29.17"]?.RawData;
        for (int i = 1, end = san == null ? 0 : ReadLength(san, ref i) + i; i < end;)
        {
            var tag = san[i++];
            var length = ReadLength(san, ref i);
            if (tag == 0x82)
                names.Add(System.Text.Encoding.ASCII.GetString(san, i, length));
            else if (tag == 0x87)
                names.Add(new IPAddress(san.Skip(i).Take(length).ToArray()).ToString());
            i += length;
        }
        if (names.Count == 0)
            names.Add(certificate.GetNameInfo(X509NameType.SimpleName, false));
        var dot = host.IndexOf('.');
        return names.Any(name => string.Equals(name, host, StringComparison.OrdinalIgnoreCase)
            || (name.StartsWith("*.", StringComparison.Ordinal) && dot > 0
                && string.Equals(name.Substring(1), host.Substring(dot), StringComparison.OrdinalIgnoreCase)));
    }

    private static int ReadLength(byte[] data, ref int index)
    {
        int length = data[index++];
        if (length < 0x80)
            return length;
        var value = 0;
        for (var count = length - 0x80; count > 0; count--)
            value = (value << 8) | data[index++];
        return value;
    }
#endif
}
