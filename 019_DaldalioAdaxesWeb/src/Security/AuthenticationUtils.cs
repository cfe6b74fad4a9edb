/*
 * Helpers for forms authentication. They build a ticket whose user data carries the password,
 * write it encrypted to the forms cookie, read and decrypt it back, turn the current principal
 * into a UserIdentity, and sign out. GetUserIdentity passes the ticket's user data to
 * UserIdentity, so the value CreateTicket stores travels from cookie to identity.
 */
using System;
using System.Web.Security;

using Res = Daldalio.Adaxes.Web.Resources;
using System.Web;
using System.Security;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Web.Security
{
    public static class AuthenticationUtils
    {
        /// <summary>
        /// The ticket expires this many minutes after creation, measured in local time by
        /// DateTime.Now.
        /// </summary>
        public const int TicketTimeout = 120; // in minutes
        public const int TicketVesion = 1;

        public static FormsAuthenticationTicket CreateTicket(string username, string password)
        {
            // The ticket is created non-persistent, and the password is passed as its user data.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(TicketVesion, username,
                DateTime.Now, DateTime.Now.AddMinutes(TicketTimeout), false, password);
            return ticket;
        }

        public static void SaveTicketToCookie(FormsAuthenticationTicket ticket, HttpResponse response)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException("ticket");
            }
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            // Without cookie support the ticket cannot be stored, so this throws;
            // GetTicketFromCookie returns null in the same case.
            if (!FormsAuthentication.CookiesSupported)
            {
                throw new HttpException(Res.SecurityStrings.ErrorTicketCookieIsOff);
            }

            // RenewTicketIfOld returns a refreshed ticket once more than half its lifetime has
            // passed, for example after 61 of 120 minutes; otherwise it returns the same ticket.
            ticket = FormsAuthentication.RenewTicketIfOld(ticket);
            string cookieVal = FormsAuthentication.Encrypt(ticket);

            // GetAuthCookie supplies the configured cookie name and settings; its value is
            // replaced with the encrypted ticket, and Set overwrites any cookie of that name
            // already in the response.
            HttpCookie authCookie = FormsAuthentication.GetAuthCookie(ticket.Name, false);
            authCookie.Value = cookieVal;
            response.Cookies.Set(authCookie);
        }

        public static FormsAuthenticationTicket GetTicketFromCookie(HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (!FormsAuthentication.CookiesSupported)
            {
                return null;
            }

            HttpCookie authCookie = request.Cookies[FormsAuthentication.FormsCookieName];
            if (authCookie == null || authCookie.Value == null)
            {
                return null;
            }
            
            // A tampered or malformed cookie value gives null instead of an exception.
            try
            {
                FormsAuthenticationTicket authTicket = FormsAuthentication.Decrypt(authCookie.Value);
                return authTicket;
            }
            catch (CryptographicException)
            {
                // ignore  
            }
            catch (ArgumentException)
            {
                // ignore exception  
            }

            return null;
        }

        public static UserIdentity GetUserIdentity(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Identities that are not forms identities get a UserIdentity built from the name
            // alone.
            FormsIdentity identity = context.User.Identity as FormsIdentity;
            if (identity != null)
            {
                return new UserIdentity(identity.Name, identity.Ticket.UserData);
            }

            return new UserIdentity(context.User.Identity.Name);

        }

        public static void EnsureUserIsAuthenticated()
        {
            if (HttpContext.Current == null)
            {
                throw new InvalidOperationException(Res.Strings.ErrorHttpContextNotAvailable);
            }

            UserIdentity identity = GetUserIdentity(HttpContext.Current);
            // Only the Anonymous authentication type is rejected; how an identity is classified is
            // left to UserIdentity.
            if (identity.AuthenticationType == AuthenticationType.Anonymous)
            {
                throw new SecurityException(Res.Strings.ErrorAnonymousIsNotAllowed);
            }
        }

        public static void LogOff()
        {
            if (HttpContext.Current == null)
            {
                // nothing to do
                return;
            }

            // Session is cleared before sign-out; RedirectToLoginPage sets the redirect and
            // Response.End stops further processing of the request.
            HttpContext.Current.Session.Clear();

            FormsAuthentication.SignOut();

            FormsAuthentication.RedirectToLoginPage();

            HttpContext.Current.Response.End();
        }
    }
}
