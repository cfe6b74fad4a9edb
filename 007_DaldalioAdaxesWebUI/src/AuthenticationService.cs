using System.Web.Script.Services;
using System.Web.Services;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI
{
    /// <summary>
    /// Authentication service providing WS-methods for client side calls
    /// </summary>
    [WebService(Namespace = "http://webservices.example/adaxes/web")]
    [ScriptService]
    public class AuthenticationService : WebService
    {
        /// <summary>
        /// Service method intended for signing in user by username and password
        /// </summary>
        /// <param name="username">user name provided to logon</param>
        /// <param name="password">password provided to logon</param>
        [WebMethod(true)]
        public void SignIn(string username, string password)
        {
            // An empty username throws at once; the password is not checked here and goes on as
            // given.
            ExceptionHelper.ThrowIfNullOrEmpty(username, "username");

            IHttpContext context = HttpContextImpl.GetCurrent(this.Context);

            // How the username is interpreted comes from the sign-in options of the web interface
            // configuration and from the current request context.
            UsernameOptions usernameOptions = 
                UsernameOptions.Create(context,
                                       WebInterfaceSection.ReadOnlyInstance.SignInOptions);
            // Only the username options are set; other validation options keep their defaults.
            ValidateCredentialOptions options = 
                new ValidateCredentialOptions();
            options.UsernameOptions = usernameOptions;

            // authenticating through method that takes password as param
            AuthenticationUtils.SignIn(username, password, options, context);
        }
    }
}
