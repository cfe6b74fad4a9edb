/*
 * Groups the dial-in parts of a user's settings: a nullable remote-access qualifier plus the
 * caller ID, callback, static IP address and static routes option objects. References are stored
 * exactly as passed, with no null checks or copies. Any property may therefore return null, and
 * the option objects are shared with whoever built them.
 */
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class DialInSettings
	{
		private DialInRemoteAccessQualifier? dialInRemoteAccessQualifier;
		private CallerIdOptions callerId;
		private CallbackOptions callback;
		private StaticIpAddressOptions staticIpAddress;
		private StaticRoutesOptions staticRoutes;

		public DialInSettings(
			DialInRemoteAccessQualifier? dialInRemoteAccessQualifier,
			CallerIdOptions callerId,
			CallbackOptions callback,
			StaticIpAddressOptions staticIpAddress,
			StaticRoutesOptions staticRoutes )
		{
			this.dialInRemoteAccessQualifier = dialInRemoteAccessQualifier;
			this.callerId = callerId;
			this.callback = callback;
			this.staticIpAddress = staticIpAddress;
			this.staticRoutes = staticRoutes;
		}

		public DialInRemoteAccessQualifier? DialInRemoteAccessQualifier
		{
			get
			{
				return this.dialInRemoteAccessQualifier;
			}
		}

		public CallerIdOptions CallerId
		{
			get
			{
				return this.callerId;
			}
		}

		public CallbackOptions Callback
		{
			get
			{
				return this.callback;
			}
		}

		public StaticIpAddressOptions StaticIpAddress
		{
			get
			{
				return this.staticIpAddress;
			}
		}

		public StaticRoutesOptions StaticRoutes
		{
			get
			{
				return this.staticRoutes;
			}
		}
	}
}
