using System;
using System.Globalization;
using System.Security;

using Daldalio.Remoting;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents session management for Adaxes Service.
	/// </summary>
	public class AdmSessionManager :
		MarshalByRefObjectBase, IAdmServiceSessionsManager
	{
        /// <summary>
        /// Returning null gives this remoting object an unlimited lease.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Returns a list of the current sessions for the specified Adaxes Service.
        /// </summary>
        /// <param name="dnsHostName">The DNS host name of the computer on which an Adaxes Service is installed.</param>
        /// <param name="principalName">The name of the user profile that will be used to read the Adaxes Service settings.</param>
        /// <param name="userPassword">The password for the principalName profile.</param>
        /// <returns>Returns session list.</returns>
        /// <remarks>
        /// The principalName profile must be a service administrator for the specified Adaxes Service.
        /// Otherwise, an exception will will be thrown.
        /// </remarks>
        /// <exclude />
        public IAdmServiceSessions GetCurrentSessions(string dnsHostName, String principalName, String userPassword)
        {
            // The logon with the given credentials runs before the administrator check. Bad
            // credentials fail here rather than with the SecurityException below.
            var logonSession = Adaxes.Remoting.ClientLogonService.Instance.Logon(principalName, userPassword, default(ADS_AUTHENTICATION_ENUM));
            var accessToken = logonSession.GetAccessToken();
            // This is built before the check so the error message can name the user.
            IAdmServiceSessionLogon sessionLogon = new AdmServiceSessionLogon(logonSession.ClientUsername, logonSession.ClientSid);
            if (!AdmConfigurationSetAdmistratorManager.IsAdministrator(accessToken))
            {
                throw new SecurityException(
                    String.Format(CultureInfo.InvariantCulture, ManagementStrings.ErrorSessionManagerAccessDeninedTemplate, sessionLogon.UserName)
                    );
            }
            
            // The returned collection filters by dnsHostName and takes its session snapshot on
            // first use, not here.
            return new AdmServiceSessions(dnsHostName, sessionLogon);
        }

	}
}
