using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Migration.UI.Utils
{
    /// <summary>
    /// Represents the wrapper for an Adaxes service and user credentials.
    /// </summary>
    public class AdaxesServiceInfo
    {
        // fields ................................................................

        private IAdmService service;
        /// <summary>
        /// Username and password may be null; they are passed unchanged to OpenObject when the
        /// configuration container is bound.
        /// </summary>
        private string username;
        private string password;

        // constructors ..........................................................

        /// <summary>
        /// Performs the initialization of a new <see cref="AdaxesServiceInfo"/> class instance.
        /// </summary>
        /// <param name="service">The AdaxesService instance.</param>
        /// <param name="username">The username which will be considered as Source administrator.</param>
        /// <param name="password">The password of <paramref name="username"/>.</param>
        public AdaxesServiceInfo(IAdmService service, string username, string password)
        {
            // Only the service is required; the credentials are not checked.
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.service = service;
            this.username = username;
            this.password = password;
        }

        // properties ............................................................

        /// <summary>
        /// Gets an Adaxes service instance.
        /// </summary>
        public IAdmService Service
        {
            get { return service; }
        }

        /// <summary>
        /// Gets the username which will be considered as Source administrator.
        /// </summary>
        public string Username
        {
            get { return username; }
        }

        /// <summary>
        /// Gets the password of <see cref="Username"/>.
        /// </summary>
        public string Password
        {
            get { return password; }
        }
    }
}
