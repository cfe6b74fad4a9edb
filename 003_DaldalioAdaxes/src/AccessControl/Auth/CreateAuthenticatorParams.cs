using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>Contains parameters for creation a new authenticator.</summary>
    [Serializable]
    public class CreateAuthenticatorParams
    {
        private string applicationName;
        private string clientHost;
        private AppHostInfo appHost;

        /// <summary>Initializes a new instance of the <see cref="CreateAuthenticatorParams"/> class.</summary>
        /// <param name="applicationName">The unique name of the application.</param>
        /// <param name="clientHost">The name of the client host.</param>
        public CreateAuthenticatorParams(string applicationName, string clientHost)
        {
            // Only the application name is checked. The client host and AppHost may be null.
            ExceptionHelper.ThrowIfNullOrEmpty(applicationName, nameof(applicationName));

            this.applicationName = applicationName;
            this.clientHost = clientHost;
        }

        /// <summary>Gets the unique name of the application.</summary>
        public string ApplicationName
        {
            get { return applicationName; }
        }

        /// <summary>Gets the name of the client host.</summary>
        public string ClientHost
        {
            get { return clientHost; }
        }

        /// <summary>Gets or sets the application host's information.</summary>
        public AppHostInfo AppHost
        {
            get { return appHost; }
            set { appHost = value; }
        }
    }
}
