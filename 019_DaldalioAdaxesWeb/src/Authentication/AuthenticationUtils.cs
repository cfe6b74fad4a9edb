/*
 * Issues, renews and removes forms-authentication cookies, and rewrites user names so they match
 * the explicit names listed in the application's authorization rules. SignIn validates the
 * credentials. IssueTicket then builds a ticket through CreateTicket, which corrects the name
 * first, turns it into an encrypted cookie with CreateCookieForTicket, adds the cookie to the
 * response and clears the session. SignOut and SignOutWithResult expire the cookie, delete the
 * roles cookie and redirect. Name correction tries a NETBIOS-style or Kerberos-style alternative
 * and can cache the result for five minutes. Sign-in and sign-out both raise the static
 * ChangeCurrentUser event, which is shared by every request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Principal;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.Security;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Authentication
{
    /// <summary>
    /// This is a replacement for FormsAuthentication and should be used instead of it.
    /// </summary>
    public static class AuthenticationUtils
    {
        /// <summary>
        /// Version number stamped into every ticket built by CreateTicket.
        /// </summary>
        public const int TicketVersion = 1;
        /// <summary>
        /// Fallback ticket lifetime, used when the forms timeout cannot be read from configuration.
        /// </summary>
        public static readonly TimeSpan DefaultTicketTimeout = TimeSpan.FromMinutes(120);

        /// <summary>
        /// Prefix for cache keys of corrected names; the key is this prefix plus the name exactly
        /// as given, so "DOM\bob" and "dom\bob" get separate entries.
        /// </summary>
        private const string AuthCorrectedUserNameKeyPrefix = "AuthCorrectedUserName.";

        /// <summary>
        /// Occurs after the current user of a web application server changed.
        /// </summary>
        public static event EventHandler<ChangeCurrentUserEventArgs> ChangeCurrentUser;

        /// <summary>
        /// Read on every access from the forms timeout in system.web/authentication; a missing
        /// section or any failure while reading yields the 120-minute default instead of an
        /// exception.
        /// </summary>
        private static TimeSpan TicketTimeout
        {
            get
            {
                try
                {
                    AuthenticationSection section =
                        (AuthenticationSection) System.Configuration.ConfigurationManager.GetSection("system.web/authentication");

                    return section == null ? DefaultTicketTimeout : section.Forms.Timeout;
                }
                catch (Exception)
                {
                    return DefaultTicketTimeout;
                }
            }
        }

        /// <summary>
        /// Builds a non-persistent ticket issued now and expiring after TicketTimeout, e.g. issued
        /// at 09:00 with the default timeout it expires at 11:00. The name is corrected without
        /// caching, the password is carried as the ticket's user data, and the cookie path comes
        /// from the current application.
        /// </summary>
        public static FormsAuthenticationTicket CreateTicket(string username, string password, IHttpContext context)
        {
            username = CorrectUserNameForAuthorization(username, context, false);

            return new FormsAuthenticationTicket(
                TicketVersion
                , username
                , DateTime.Now
                , DateTime.Now.Add(TicketTimeout)
                , false
                , password
                , HtmlUtils.GetCurrentAppCookiePath(context, true));
        }

        /// <summary>
        /// Produces the auth cookie for a ticket: the ticket is renewed if old and encrypted, and
        /// the encrypted string replaces the value of the cookie built from the ticket's name and
        /// path.
        /// </summary>
        public static HttpCookie CreateCookieForTicket(FormsAuthenticationTicket ticket, IHttpContext context)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException("ticket");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // RenewTicketIfOld returns a fresh ticket once more than half of the lifetime has
            // passed, so the cookie is built from the renewed ticket rather than the one passed
            // in.
            ticket = FormsAuthentication.RenewTicketIfOld(ticket);
            string encTicket = FormsAuthentication.Encrypt(ticket);

            HttpCookie authCookie =
                FormsAuthentication.GetAuthCookie(ticket.Name, false, ticket.CookiePath);

            // GetAuthCookie supplies the cookie name, path and flags; its value is overwritten so
            // the cookie carries exactly this ticket.
            authCookie.Value = encTicket;

            return authCookie;
        }

        /// <summary>
        /// Creates authorization ticket and adds it to the <paramref name="context"/>.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="context">The web context.</param>
        /// <returns>Adds ticket to the context and returns network credential.</returns>
        public static NetworkCredential SignIn(string username, string password,
                                               ValidateCredentialOptions validateCredentialOptions,
                                               IHttpContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(username, "username");

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Validation comes before anything is written, so if it throws, no cookie is issued
            // and no event is raised.
            NetworkCredential credential =
                CredentialChecker.Instance.ValidateUsernamePassword(username, password, validateCredentialOptions,
                                                                    context);

            // The ticket is built from the credential the checker returned, not from the raw
            // arguments.
            IssueTicket(credential, context);

            ChangeCurrentUserEventArgs args = new ChangeCurrentUserEventArgs(context);
            // Listeners are notified only after the cookie has been added to the response.
            OnChangeCurrentUser(args);

            return credential;
        }

        /// <summary>
        /// Turns a credential into an auth cookie on the current response; the user name is
        /// extracted from the credential and then corrected inside CreateTicket.
        /// </summary>
        public static void IssueTicket(NetworkCredential credential, IHttpContext context)
        {
            if (credential == null)
            {
                throw new ArgumentNullException("credential");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            FormsAuthenticationTicket ticket =
                CreateTicket(NetworkCredentialHelper.ExtractUserName(credential), credential.Password, context);

            HttpCookie authCookie = CreateCookieForTicket(ticket, context);

            // The cookie is added before the session is cleared, so the following requests carry
            // the new identity with an empty session.
            context.Response.Cookies.Add(authCookie);

            // clear session to remove redundant items
            context.Session.Clear();
        }

        /// <summary>
        /// Signs out and redirects to the url specified in 
        /// <paramref name="customUrl"/> or to the default page ("~/SignIn.aspx")
        /// if the <paramref name="customUrl"/> is <see langword="null"/> or empty.
        /// </summary>
        public static void SignOut(string customUrl, IHttpContext context)
        {
            // Only the context is checked; a null or empty customUrl selects the default sign-in
            // page in SignOutCore.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            SignOutCore(customUrl, context);
        }

        /// <summary>
        /// Displays operation result and performs sign out.
        /// </summary>
        /// <param name="customUrl">Redirect URL. If <see langword="null"/> or empty 
        /// the user will be redirected to the default page ("~/SignIn.aspx").</param>
        /// <param name="page">The page whose <see cref="IPage.MessageControl"/> will display result.</param>
        /// <param name="operationResult">The operation result that should contain the 
        /// reason for sign out.</param>
        public static void SignOutWithResult(string customUrl, IPage page, OperationResult operationResult)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (operationResult == null)
            {
                throw new ArgumentNullException("operationResult");
            }

            // The result is displayed before sign-out because SignOutCore redirects and ends the
            // response.
            page.DisplayResult(operationResult);
            SignOutCore(customUrl, page.Context);
        }

        /// <summary>
        /// Gets the configuration section <c>&lt;system.web/authorization></c>
        /// from the current configuration.
        /// </summary>
        public static AuthorizationSection GetAuthorizationSection()
        {
            // Returns null when the section is absent; the caller below then fails on .Rules and
            // falls back to the original name.
            return (AuthorizationSection)System.Configuration.ConfigurationManager.GetSection("system.web/authorization");
        }

        /// <summary>
        /// This function might return corrected username from original specified one.
        /// </summary>
        /// <param name="originalUserName">The original username.</param>
        /// <param name="cacheResult">True, if need to cache the operation result</param>
        /// <returns>Username that is more correctly mathes authorization rule.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="originalUserName"/> 
        /// or <paramref name="context"/> is <see langword="null"/></exception>
        /// <exception cref="ArgumentException">If original user name is an empty string</exception>
        public static string CorrectUserNameForAuthorization(string originalUserName, IHttpContext context, bool cacheResult)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(originalUserName, "originalUserName");
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // Any failure while reading configuration or resolving names is logged and the
            // original name is returned unchanged, so name correction does not stop ticket
            // creation.
            try
            {
                AuthorizationSection authorizationSection = GetAuthorizationSection();
                return CorrectUserNameForAuthorization(originalUserName, context, authorizationSection.Rules, cacheResult);
            }
            catch (Exception ex)
            {
                string errMessageTemplate = string.Format(CultureInfo.CurrentCulture,
                                                          Resources.Strings.ErrorCheckUserNameForAuthRulesTemplate,
                                                          originalUserName);
                LogMessageWrapperException logMessageWrapperException =
                    new LogMessageWrapperException(errMessageTemplate, ex);
                Logger.Log(MessageType.Error, logMessageWrapperException);
                return originalUserName;
            }
        }

        /// <summary>
        /// Returns the original name, a cached correction or a newly resolved one. Names are taken
        /// from every rule, allow and deny alike, and the first candidate found among them wins.
        /// </summary>
        internal static string CorrectUserNameForAuthorization(string originalUserName, IHttpContext context,
                                                               AuthorizationRuleCollection authorizationRules,
                                                               bool cacheResult)
        {
            // Case-insensitive set, so "DOM\Bob" in a rule matches an original name of "dom\bob".
            HashSet<string> allSpecifiedUsersNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (AuthorizationRule rule in authorizationRules)
            {
                foreach (string username in rule.Users)
                { 
                    // "*" (all users) and "?" (anonymous) are excluded by exact match because they
                    // name no particular account.
                    if (!StringComparer.Ordinal.Equals(username, "*") && !StringComparer.Ordinal.Equals(username, "?"))
                    {
                        allSpecifiedUsersNames.Add(username);
                    }
                }
            }

            if (allSpecifiedUsersNames.Count == 0)
            {
                // There is only check for 'all' or 'anonymous' rules.
                return originalUserName;
            }

            // A name that already appears in a rule is returned without a cache lookup or any
            // directory call.
            if (allSpecifiedUsersNames.Contains(originalUserName))
            {
                return originalUserName;
            }

            // We should try to determine alternative representation of the principal.
            string cacheKey = AuthCorrectedUserNameKeyPrefix + originalUserName;
            // A cached value is returned even when cacheResult is false; the flag only controls
            // storing.
            string correctedName = (string)context.Cache.Get(cacheKey);

            if (correctedName != null)
            {
                return correctedName;
            }

            // The style reported by PrincipalCracker decides which conversion runs; any other
            // style keeps the original name.
            PrincipalCracker principalCracker = new PrincipalCracker(originalUserName);
            switch (principalCracker.Style)
            {
                case PrincipalStyle.Ntlm:
                    correctedName = CorrectNtlmUserNameForAuthorization(principalCracker, context,
                                                                        allSpecifiedUsersNames);
                    break;
                case PrincipalStyle.Kerberos:
                    correctedName = CorrectKerberosUserNameForAuthorization(principalCracker, context,
                                                                            allSpecifiedUsersNames);
                    break;
                default:                    
                    correctedName = originalUserName;
                    break;
            }

            // The stored value may equal the original name, for example from the default branch,
            // which still spares later calls the parsing and directory work.
            if (cacheResult)
            {
                // 5m period of storing. We should not construct check rules very often
                context.Cache.Insert(cacheKey, correctedName, new TimeSpan(0, 5, 0), CacheItemPriority.BelowNormal);
            }

            return correctedName;            
        }

        /// <summary>
        /// Tries candidates in order. First, for each managed domain whose NETBIOS name equals the
        /// principal's domain, it builds a Kerberos-style name. Next, it runs a directory
        /// translation from NT4 to user principal name format. The first candidate present in the
        /// rule names is returned; otherwise the NETBIOS-style name is returned.
        /// </summary>
        private static string CorrectNtlmUserNameForAuthorization(PrincipalCracker principalCracker, IHttpContext context,
                                                                  HashSet<string> allSpecifiedUsersNames)
        {
            ManagedDomainCache managedDomainsCache = new ManagedDomainCache(context);

            ICollection<ManagedDomain> managedDomains = managedDomainsCache.GetDomains(true);
            foreach (ManagedDomain managedDomain in managedDomains)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(principalCracker.Domain, managedDomain.NetbiosName))
                {
                    // Try to construct Kerberos-style name
                    string kerberosStyleName = PrincipalCracker.ToKerberosStyleName(principalCracker.Username,
                                                                                    managedDomain.Name);
                    if (allSpecifiedUsersNames.Contains(kerberosStyleName))
                    {
                        return kerberosStyleName;
                    }
                }
            }

            // Try to convert Netbios namespace to Kerberos namespace
            String netbiosStyleName = PrincipalCracker.ToNetbiosName(principalCracker.Username, principalCracker.Domain);
            // Translation uses the principal's normalized domain and the signed-in user's
            // credential; exceptions from it propagate to the caller, and the public overload logs
            // them and keeps the original name.
            ObjectNameTranslator translator = new ObjectNameTranslator(principalCracker.NormalizedDomainName, context.CurrentUser.Credential);
            string translatedName = translator.Translate(netbiosStyleName, ObjectNameType.NT4,
                                                          ObjectNameType.UserPrincipalName);
            if (allSpecifiedUsersNames.Contains(translatedName))
            {
                return translatedName;
            }

            // OK, we've failed, return the netbios style name since this style is more prefered in Adaxes.
            return netbiosStyleName;
        }

        /// <summary>
        /// Tries candidates in order. It first builds a NETBIOS-style name from the matching
        /// managed domain, when that domain is operating. Next, it translates the user principal
        /// name to NT4 format. The first candidate present in the rule names is returned; otherwise
        /// the Kerberos-style name is returned.
        /// </summary>
        private static string CorrectKerberosUserNameForAuthorization(PrincipalCracker principalCracker, IHttpContext context,
                                                                      HashSet<string> allSpecifiedUsersNames)
        {
            ManagedDomainCache managedDomainsCache = new ManagedDomainCache(context);

            ManagedDomain managedDomain;

            try
            {
                // An unknown domain raises InvalidDomainException, which is swallowed below so the
                // method falls through to translation; other exceptions propagate.
                managedDomain = managedDomainsCache.GetDomain(principalCracker.Domain);

                // Only an operating managed domain contributes a NETBIOS-style candidate.
                if (managedDomain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
                {
                    // Try to convert Kerberos namespace to Netbios namespace
                    string netbiosStyleName1 = PrincipalCracker.ToNetbiosName(principalCracker.Username,
                                                                             managedDomain.NetbiosName);
                    if (allSpecifiedUsersNames.Contains(netbiosStyleName1))
                    {
                        return netbiosStyleName1;
                    }                    
                }
            }
            catch (InvalidDomainException)
            {                
            }

            // Built from the principal's own domain, not the managed domain, so it is available
            // even when the lookup above failed.
            string kerberosStyleName = PrincipalCracker.ToKerberosStyleName(principalCracker.Username,
                                                                          principalCracker.Domain);

            // Try netbios to see whether domain is registered
            ObjectNameTranslator translator = new ObjectNameTranslator(principalCracker.Domain, context.CurrentUser.Credential);

            string translatedName = translator.Translate(kerberosStyleName,
                    ObjectNameType.UserPrincipalName,
                    ObjectNameType.NT4);

            if (allSpecifiedUsersNames.Contains(translatedName))
            {
                return translatedName;
            }

            // No matching for all definitions, return the Kerberos-style name
            return kerberosStyleName;
        }

        /// <summary>
        /// Expires the auth cookie only when the request sent one; the path is computed the same
        /// way as at issue time, since a cookie with a different path would not replace the issued
        /// one.
        /// </summary>
        private static void SignOutCore(string customUrl, IHttpContext context)
        {
            if (context.Request.Cookies[FormsAuthentication.FormsCookieName] != null)
            {
                HttpCookie cookie = new HttpCookie(FormsAuthentication.FormsCookieName);
                // An expiry date a year in the past makes the browser discard the cookie.
                cookie.Expires = DateTime.Now.AddYears(-1);
                cookie.Path = HtmlUtils.GetCurrentAppCookiePath(context, true);
                context.Response.Cookies.Add(cookie);
            }

            // Removes the role-manager cookie so cached roles do not outlive the sign-out.
            Roles.DeleteCookie();

            ChangeCurrentUserEventArgs args = new ChangeCurrentUserEventArgs(context);
            // Raised before the redirect because Response.End stops further processing of the
            // request.
            OnChangeCurrentUser(args);

            if (string.IsNullOrEmpty(customUrl))
            {
                context.Response.Redirect("~/SignIn.aspx");
            }
            else
            {
                context.Response.Redirect(customUrl);
            }
            
            // Ends the response after the redirect, so no code after a sign-out call runs for this
            // request.
            context.Response.End();
        }

        /// <summary>
        /// The handler is copied to a local so the null check and the call see the same delegate;
        /// the sender is the class type because the class is static.
        /// </summary>
        private static void OnChangeCurrentUser(ChangeCurrentUserEventArgs args)
        {
            EventHandler<ChangeCurrentUserEventArgs> handler = ChangeCurrentUser;
            if (handler != null)
            {
                handler(typeof(AuthenticationUtils), args);
            }
        }
    }
}
