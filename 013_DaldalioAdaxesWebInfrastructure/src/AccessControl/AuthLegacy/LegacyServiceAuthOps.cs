/*
 * Adapts a legacy Adaxes service COM object for sign-in work: creating logon sessions, resolving
 * users, verifying credentials and getting the legacy SAML provider. The constructor unwraps the
 * raw IAdmService from the wrapping IAdaxesService. Each method then casts that single adaptee to
 * the interface version it needs (IAdmService3, 4 or 5, or the service object provider) before
 * calling it. Logon session creation and credential verification trace failures and rethrow them
 * unchanged, while the SAML lookup reports any failure as an unsupported feature.
 */
using System;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Adsi;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.AuthLegacy;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.AccessControl.AuthLegacy
{
    /// <summary>
    /// Represents a legacy <see cref="Interop.Adsi.PersistentObjects.IAdmService"/> authentication provider.
    /// </summary>
    public class LegacyServiceAuthOps : BaseAdsiAdapter<Interop.Adsi.PersistentObjects.IAdmService>, ILegacyServiceAuthOps
    {
        /// <summary>
        /// Creates an instance of <see cref="LegacyServiceAuthOps"/>.
        /// </summary>
        public LegacyServiceAuthOps(IAdaxesService adaptee, AdsiAdapterContext context) : base(ExtractAdmService(adaptee), context) {}

        /// <inheritdoc />
        public Interop.Adsi.IAdmLogonSession CreateLogonSession(NetworkCredential credential)
        {
            // Both stay null for a null credential, and the nulls are passed to the service as
            // they are.
            String username = null;
            String password = null;

            if (credential != null)
            {
                username = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            // The trace shows "<NULL>" rather than an empty value when no credential was supplied.
            Context.Logger.Trace("Begin CreateLogonSession (User: {0})",
                                 username ?? "<NULL>");

            try
            {
                // The cast to IAdmService5 throws InvalidCastException if the service object does
                // not expose that version; that too is traced and rethrown below.
                Interop.Adsi.IAdmLogonSession result =
                    ((Interop.Adsi.PersistentObjects.IAdmService5)Adaptee).CreateLogonSession(username, password);

                Context.Logger.Trace("End CreateLogonSession (Success)");

                return result;
            }
            catch (Exception ex)
            {
                Context.Logger.Trace("End CreateLogonSession (Error: {0})",
                                     ex.Message);
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
        }

        /// <inheritdoc />
        public Interop.Adsi.Utils.IAdmUserInfo ResolveUsername(NetworkCredential credential)
        {
            String username = null;
            String password = null;

            if (credential != null)
            {
                username = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }

            // Goes through IAdmService3 and IAdmUsernameOps3; with a null credential both user
            // name and password reach ResolveUsername as null.
            return ((Interop.Adsi.Utils.IAdmUsernameOps3)((Interop.Adsi.PersistentObjects.IAdmService3)Adaptee).GetUsernameOps()).ResolveUsername(username, password);
        }

        /// <inheritdoc />
        public Interop.Adsi.Utils.IAdmUserInfo ResolveUsername(Interop.Adsi.IAdmLogonSession admLogonSession)
        {
            // Resolves from an existing logon session, such as one returned by CreateLogonSession,
            // and needs the IAdmService5 and IAdmUsernameOps5 versions.
            return ((Interop.Adsi.Utils.IAdmUsernameOps5)((Interop.Adsi.PersistentObjects.IAdmService5)Adaptee).GetUsernameOps()).ResolveUsername(admLogonSession);
        }

        /// <inheritdoc />
        public void VerifyCredentials(VerificationCredentialParameters parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");

            Interop.Adsi.Utils.IAdmUsernameOps4 usernameOps = (Interop.Adsi.Utils.IAdmUsernameOps4)((Interop.Adsi.PersistentObjects.IAdmService4)Adaptee).GetUsernameOps();
            var authParameters = parameters.AuthenticationParameters;
            var usernameParameters = parameters.UsernameParameters;
            var securityQuestionParameters = parameters.SecurityQuestionParameters;

            Context.Logger.Trace("Begin credential verification (Username: {0})",
                                 authParameters.Username);

            try
            {
                String normalizedUsername;

                // Passes the password, default domain, username properties, security answer
                // template and user answer to the service in one call; the normalized user name
                // comes back through the out parameter.
                usernameOps.VerifyCredentialsEx2(authParameters.Username,
                                                 authParameters.Password,
                                                 usernameParameters.DefaultDomain,
                                                 usernameParameters.UsernameProperties,
                                                 securityQuestionParameters.SecurityAnswerTemplate,
                                                 securityQuestionParameters.SecurityUserAnswer,
                                                 out normalizedUsername);

                // Written back only on success; when verification throws, NormalizedUsername keeps
                // its previous value.
                parameters.NormalizedUsername = normalizedUsername;

                Context.Logger.Trace("End credential verification (Success)");
            }
            catch (Exception ex)
            {
                Context.Logger.Trace("Credential verification failed (Error: {0})",
                                     ex.Message);
                throw;
            }
        }

        /// <inheritdoc />
        public ISamlAuthenticationProvider GetLegacySamlAuthenticationProvider()
        {
            try
            {
                ISamlAuthenticationProvider samlAuthenticationProvider =
                    (ISamlAuthenticationProvider)((Interop.Adsi.PersistentObjects.IAdmServiceObjectProvider)Adaptee).GetServiceObject(Interop.Adsi.PersistentObjects.ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_LEGACYSAMLAUTHPROVIDER);

                // A failure of this ping, like a failed lookup or cast, falls into the catch
                // below, so a provider that cannot answer is reported here rather than on first
                // use.
                samlAuthenticationProvider.PingIAdmSamlAuthenticationProvider();

                return samlAuthenticationProvider;            
            }
            catch (Exception)
            {
                // Every exception is replaced with ServiceNotSupportFeatureException naming the
                // service host; the original exception is not attached.
                throw new ServiceNotSupportFeatureException(String.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, Adaptee.DnsHostName));
            }
        }

        /// <summary>
        /// Static so it can run inside the base constructor call; a null service throws before the
        /// base class receives anything.
        /// </summary>
        private static Interop.Adsi.PersistentObjects.IAdmService ExtractAdmService(IAdaxesService service)
        {
            if(service == null)
                throw new ArgumentNullException("service");

            // The wrapper must implement IRawAdapteeProvider<IAdmService>, otherwise the cast
            // throws InvalidCastException.
            return ((IRawAdapteeProvider<Interop.Adsi.PersistentObjects.IAdmService>)service).Adaptee;
        }
    }
}
