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
    /// The connection argument is not used; acceptance depends only on whether the certificate
    /// chain can be built.
    /// </summary>
    private static bool VerifyServerCertificate(LdapConnection connection, X509Certificate certificate)
    {
        // A missing certificate is rejected rather than accepted.
        if (certificate == null)
            return false;

        using var serverCertificate = new X509Certificate2(certificate);
        using var chain = new X509Chain();
        // Build uses the chain's default policy, which includes revocation checking, so a
        // certificate whose revocation status cannot be determined may fail here even when it is
        // otherwise valid.
        return chain.Build(serverCertificate);
    }
}
