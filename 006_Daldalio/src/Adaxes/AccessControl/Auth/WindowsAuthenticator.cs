/*
 * Authenticates Windows sign-ins. When explicit credentials are present it defers to the base
 * credential flow. Otherwise it creates a logon session for the current user and issues a ticket
 * tagged as a Windows sign-in under the configuration's name. The password verification time
 * follows the same split.
 */
using System;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class WindowsAuthenticator : ExplicitCredAuthenticator, IWindowsAuthenticator
    {
        public WindowsAuthenticator(
            AuthConfigurationProvider configProvider,
            string clientHost,
            AppHostInfo appHost,
            IClientLogonService clientLogonService,
            IAuthenticationManagerInternal authManager,
            IAuthConfigurationProviderFactory authConfigurationProviderFactory)
            : base(configProvider, clientHost, appHost, clientLogonService, authManager, authConfigurationProviderFactory)
        {
        }

        /// <summary>
        /// Without credentials authentication is always possible. With credentials it depends on
        /// the base class.
        /// </summary>
        protected override bool CanAuthenticateCore => !HasCredentials || base.CanAuthenticateCore;

        protected override AuthenticationTicket AuthenticateCore()
        {
            if (HasCredentials)
            {
                return base.AuthenticateCore();
            }

            // No password is involved on this path, which is why GetPasswordVerifiedAtUtc returns
            // null when HasCredentials is false.
            var logonSession = ClientLogonService.CreateForCurrentUser(ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

            return AuthenticateCore(
                logonSession,
                new WindowsAuthTicketApplicationInfo(ConfigProvider.ConfigurationName));
        }

        protected override DateTime? GetPasswordVerifiedAtUtc()
        {
            if (HasCredentials)
            {
                return base.GetPasswordVerifiedAtUtc();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Marks the ticket entry as Windows authentication. It carries only the configuration name.
    /// </summary>
    internal class WindowsAuthTicketApplicationInfo : AuthTicketApplicationInfo
    {
        public WindowsAuthTicketApplicationInfo(string name)
            : base(name)
        {
        }

        public override AuthenticationType AuthType => AuthenticationType.Windows;
    }
}
