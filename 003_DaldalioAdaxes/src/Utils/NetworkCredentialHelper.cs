using System.ComponentModel;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Contains helper methods to manage <c>NetworkCredential</c>.
/// </summary>
public static class NetworkCredentialHelper
{
    // E_ADS_BAD_PATHNAME
    private const int AdsBadPathname = unchecked((int)0x80005001);

    // ERROR_NO_TRUST_SAM_ACCOUNT
    private const int ErrorNoTrustSamAccount = 1787;

    /// <summary>
    /// Creates a safe debug representation of the specified principal and password.
    /// </summary>
    /// <param name="principal">The principal name.</param>
    /// <param name="password">The password.</param>
    public static string ToSafeDebugString(string principal, string password)
    {
        if (password == null)
            throw new ArgumentNullException("password");

        return principal + "/" + new string('*', password.Length);
    }

    /// <summary>
    /// Creates a safe debug representation of the specified credential.
    /// </summary>
    /// <param name="credential">The network credential whose debug representation should be created.</param>
    /// <param name="withPassword">If <c>true</c> the debug representation will contain the username and masked password,
    /// otherwise only the username will be included.</param>
    public static string ToSafeDebugString(NetworkCredential credential, bool withPassword)
    {
        // A null credential stands for the currently logged-on user.
        if (credential == null)
            return Strings.CurrentlyLoggedOnUser;

        if (string.IsNullOrEmpty(credential.Domain))
        {
            if (withPassword)
                return credential.UserName + "/" + new string('*', credential.Password.Length);
            else
                return credential.UserName;
        }
        else
        {
            if (withPassword)
                return credential.UserName + "@" + credential.Domain + "/" + new string('*', credential.Password.Length);
            else
                return credential.UserName + "@" + credential.Domain;
        }
    }

    /// <summary>
    /// Creates a <c>NetworkCredential</c> with a normalized principal.
    /// A principal name is normalized if it is in <c>SAM compatible</c> style and
    /// a user name and domain are separated with a backslash.
    /// </summary>
    /// <param name="principalName">Principal name to normalize.</param>
    /// <param name="password">The password.</param>
    /// <remarks>If <c>principalName</c> is <c>null</c> or an empty string, <c>null</c> is returned.</remarks>
    public static NetworkCredential CreateNormalizedCredential(string principalName, string password)
    {
        if (string.IsNullOrEmpty(principalName))
            return null;

        string username;
        string domainname;

        try
        {
            PrincipalCracker principal = new PrincipalCracker(principalName);
            username = principal.Username;
            domainname = principal.NormalizedDomainName;

            // A principal that parses but has no domain is reported as a bad pathname, not passed
            // through without a domain.
            if (domainname == null)
                throw new ComExceptionBuilder(AdsBadPathname).CreateException();
        }
        catch (FormatException)
        {
            // A name that cannot be parsed is kept as given and paired with the DNS domain of the
            // local computer.
            username = principalName;
            domainname = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsDomain);
        }

        return new NetworkCredential(username, password, domainname);
    }

    /// <summary>
    /// Creates new instance of <see cref="NetworkCredential"/> normalizing username and domain properties of the specified <paramref name="credential"/>
    /// if they contain another principal.
    /// </summary>
    /// <param name="credential">The network credential.</param>
    /// <param name="defaultDomainName">The default domain name.</param>
    /// <exception cref="ArgumentNullException">Thrown when the specified <paramref name="credential"/> is null.</exception>
    public static NetworkCredential CreateNormalizedCredential(NetworkCredential credential, string defaultDomainName)
    {
        if (credential == null)
            throw new ArgumentNullException(nameof(credential));

        // A credential that already has a domain is returned unchanged, as the same instance.
        if (string.IsNullOrEmpty(credential.Domain))
        {
            try
            {
                var principal = new PrincipalCracker(credential.UserName);

                if (principal.Style == PrincipalStyle.Kerberos)
                {
                    defaultDomainName = principal.Domain;
                }
                else
                {
                    // For names that are not in Kerberos style, the normalized domain name of
                    // the principal becomes the domain.
                    defaultDomainName = principal.NormalizedDomainName;
                }

                credential = new(principal.Username, credential.Password, defaultDomainName);
            }
            catch (FormatException)
            {
                // ADsOpenObject() makes it possible to pass userName without a domain,
                // and it somehow infers the domain from credentials of the currently logged on user.
                // So this exception is ignored and credentials are used as is.

                if (!string.IsNullOrEmpty(defaultDomainName))
                    credential = new (credential.UserName, credential.Password, defaultDomainName);
            }
        }

        return credential;
    }

    /// <summary>
    /// Returns the user name from the specified <see cref="NetworkCredential"/>.
    /// If the specified credential is null then the current user's name will be returned.
    /// </summary>
    /// <param name="credential">The network credential.</param>
    public static string ExtractUserName(NetworkCredential credential)
    {
        if (credential == null)
            return SafeNativeMethods.GetUserName(ExtendedNameFormat.SamCompatible);

        // The name is passed through when it already carries a domain, or when there is no domain
        // to add.
        if (string.IsNullOrEmpty(credential.Domain) || credential.UserName.IndexOf('\\') >= 0 || credential.UserName.IndexOf('@') >= 0)
        {
            return credential.UserName;
        }
        else
        {
            // A domain without a dot is treated as a NetBIOS name, and one with a dot as a DNS
            // name. For example, "CORP" gives NetBIOS style and "corp.example" gives Kerberos
            // style.
            return credential.Domain.IndexOf('.') < 0
                ? PrincipalCracker.ToNetbiosName(credential.UserName, credential.Domain)
                : PrincipalCracker.ToKerberosStyleName(credential.UserName, credential.Domain);
        }
    }

    /// <summary>
    /// Returns a domain name from the specified <see cref="NetworkCredential"/>.
    /// If the specified credential is null then the current user's domain will be returned.
    /// </summary>
    /// <param name="credential">Instance of <see cref="NetworkCredential"/></param>
    public static string ExtractDomain(NetworkCredential credential)
    {
        PrincipalCracker cracker = new PrincipalCracker(ExtractUserName(credential));

        // Built-in service identities have no real domain, so the computer's domain is used for
        // them.
        if (StringComparer.OrdinalIgnoreCase.Equals(cracker.Domain, "NT AUTHORITY") ||
            StringComparer.OrdinalIgnoreCase.Equals(cracker.Domain, "IIS AppPool"))
        {
            return SafeNativeMethods.GetComputerDomainName();
        }
        else
        {
            return cracker.NormalizedDomainName;
        }
    }

    /// <summary>
    /// Checks to see if user name and password are valid by trying to bind to server using specified user credentials.
    /// </summary>
    /// <param name="identifier">The identifier of the server to use for the bind.</param>
    /// <param name="credential">The credential to check.
    /// If the credential is null the currently logged on user credentials will be used so there is no need to check them.</param>
    /// <exception cref="LogonFailureException">The specified credential are not valid.</exception>
    public static void EnsureCredentialValid(NtdsDirectoryIdentifier identifier, NetworkCredential credential)
    {
        if (credential == null)
            return; // The user is already logged on so the credentials are valid.

        try
        {
            // A new connection is built and disposed for every check; AutoBind is on, but Bind is
            // called explicitly first with the credential being tested.
            using var connection = new LdapConnectionBuilder(identifier).Build();
            connection.Bind(credential);

            // A base-scope search on the root DSE that asks for no attributes ("1.1") makes the
            // server actually use the bound session.
            SearchRequest request = new SearchRequest("", "(objectClass=*)", SearchScope.Base, "1.1");
            connection.SendRequest(request);
        }
        catch (DirectoryException dirEx)
        {
            DirectoryComException exception = new DirectoryErrorExceptionBuilder(dirEx, identifier.ServerWithoutPort).CreateException();

            // Only a logon failure is turned into InvalidCredentials; every other directory error
            // is rethrown as the translated COM exception.
            if (exception.ErrorCode == ComHresult.FromWin32((int)ErrorCode.ERROR_LOGON_FAILURE))
                throw new LogonFailureException(LogonFailureReason.InvalidCredentials);

            throw exception;
        }
    }

    /// <summary>
    /// Checks to see if user name and password are valid by trying to bind using LogonUser().
    /// This method doesn't work with ADLDS since under Windows Server 2003 they are not tied to any domain.
    /// </summary>
    /// <param name="credential">The credential to check.
    /// If the credential is null the currently logged on user credentials will be used so there is no need to check them.</param>
    /// <exception cref="LogonFailureException">The specified credential are not valid.</exception>
    public static void EnsureCredentialValidViaLogonUser(NetworkCredential credential)
    {
        if (credential == null)
            return; // The user is already logged on so the credentials are valid.

        LogonUser(credential.UserName, credential.Domain, credential.Password,
            LOGON32_LOGON.LOGON32_LOGON_NETWORK, LOGON32_PROVIDER.LOGON32_PROVIDER_DEFAULT);
    }

    /// <summary>
    /// Checks to see if specified user name and password are valid by trying to bind using LogonUser().
    /// This method doesn't work with ADLDS since under Windows Server 2003 they are not tied to any domain.
    /// </summary>
    /// <param name="username">The username.</param>
    /// <param name="domain">The domain.</param>
    /// <param name="password">The password.</param>
    /// <param name="logonType">The type of logon operation to perform.</param>
    /// <param name="logonProvider">The logon provider.</param>
    /// <exception cref="LogonFailureException">The specified user credentials are not valid.</exception>
    public static void LogonUser(
        string username,
        string domain,
        string password,
        LOGON32_LOGON logonType,
        LOGON32_PROVIDER logonProvider)
    {
        nint token = 0;
        // The token is opened only so that the credentials get checked; it is always closed in
        // finally and never returned.
        int ret = UnsafeNativeMethods.LogonUser(username, domain, password, logonType, logonProvider, ref token);

        try
        {
            if (ret == (int)BOOL.False)
            {
                int errorCode = Marshal.GetLastWin32Error();

                // An untrusted-domain error gets its own exception type instead of a
                // LogonFailureException.
                if (errorCode == ErrorNoTrustSamAccount)
                {
                    var win32Exception = new Win32Exception(errorCode);
                    throw new DomainIsNotTrustedException(win32Exception.Message, win32Exception);
                }

                LogonFailureReason logonFailureReason = GetLogonFailureReason(errorCode);

                // Win32 errors that are not mapped keep their system message, so the cause is
                // still visible.
                if (logonFailureReason == LogonFailureReason.Unknown)
                {
                    throw new LogonFailureException(
                        LogonFailureReason.Unknown,
                        null,
                        ComExceptionBuilder.GetErrorMessage(ComHresult.FromWin32(errorCode)), null);
                }
                else
                {
                    throw new LogonFailureException(logonFailureReason);
                }
            }
        }
        finally
        {
            if (token != 0)
                UnsafeNativeMethods.CloseHandle(token);
        }
    }

    private static LogonFailureReason GetLogonFailureReason(int winError)
    {
        switch ((ErrorCode)winError)
        {
            case ErrorCode.ERROR_ACCOUNT_DISABLED:
                return LogonFailureReason.AccountDisabled;
            case ErrorCode.ERROR_ACCOUNT_EXPIRED:
                return LogonFailureReason.AccountExpired;
            case ErrorCode.ERROR_PASSWORD_EXPIRED:
                return LogonFailureReason.PasswordExpired;
            case ErrorCode.ERROR_PASSWORD_MUST_CHANGE:
                return LogonFailureReason.PasswordMustBeChanged;
            case ErrorCode.ERROR_ACCOUNT_LOCKED_OUT:
                return LogonFailureReason.AccountLockedOut;
            case ErrorCode.ERROR_LOGON_FAILURE:
                return LogonFailureReason.InvalidCredentials;
            case ErrorCode.ERROR_INVALID_LOGON_HOURS:
                return LogonFailureReason.LogonTimeIncorrect;
            default:
                return LogonFailureReason.Unknown;
        }
    }

}
