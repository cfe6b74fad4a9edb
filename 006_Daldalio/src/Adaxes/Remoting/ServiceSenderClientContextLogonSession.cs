/*
 * Session built from a ServiceCommandSenderClientContext. It takes the SID, username, token, host
 * name, version and time zone from that context instead of deriving them.
 */
using System;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	internal class ServiceSenderClientContextLogonSession : ClientLogonSession
	{
		public override Sid ClientSid => sessionClientContext.AccessToken.UserSid;
		public override string ClientUsername => sessionClientContext.Username;

		private readonly ServiceCommandSenderClientContext sessionClientContext;

		public ServiceSenderClientContextLogonSession(
			ADS_AUTHENTICATION_ENUM authOptions,
			ServiceCommandSenderClientContext sessionClientContext) : base(authOptions)
		{
			this.sessionClientContext = sessionClientContext;
		}

		public override IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			// Prefers the path of the token's user object and falls back to binding by SID when
			// the token has no user.
			IAdmObject user = sessionClientContext.AccessToken.GetUser();

			if (user != null)
			{
				return AdmObjectBinder.BindToObject(user.ADsPath, clientContext, pipelined, propertiesToLoad);
			}

			return AdmObjectBinder.BindToObject(ClientSid, clientContext, pipelined, propertiesToLoad);
		}

		/// <summary>
		/// Parameter host name and version win when set; otherwise the sender context's values are
		/// used. The sender's time zone replaces the base class's time-zone handling.
		/// </summary>
		public override ClientContext GetClientContext(ClientContextParams parameters)
		{
			string clientHostname = parameters.CustomClientDnsHostName;
			if (string.IsNullOrEmpty(clientHostname))
			{
				clientHostname = sessionClientContext.Hostname;
			}

			Version version = parameters.ClientVersion ?? sessionClientContext.ClientVersion;

			return new ServiceCommandSenderClientContext(sessionClientContext.Username,
				sessionClientContext.AccessToken, clientHostname, AuthOptions, sessionClientContext.TimeZone)
			{
				ClientVersion = version
			};
		}
	}
}
