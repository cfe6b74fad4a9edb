/*
 * Immutable record of session limits and actions: the maximum disconnection, connection and idle
 * times as integers, plus the actions taken on a broken connection and on reconnection.
 */
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class SessionsSettings
	{
		/// <summary>
		/// The three time limits are stored exactly as passed, with no range check, so zero or
		/// negative values reach the properties unchanged. Their unit is decided by whoever builds
		/// the object.
		/// </summary>
		private int maxDisconnectionTime;
		private int maxConnectionTime;
		private int maxIdleTime;
		private BrokenConnectionAction brokenConnectionAction;
		private ReconnectionAction reconnectionAction;

		public SessionsSettings(
			int maxDisconnectionTime,
			int maxConnectionTime,
			int maxIdleTime,
			BrokenConnectionAction brokenConnectionAction,
			ReconnectionAction reconnectionAction )
		{
			this.maxDisconnectionTime = maxDisconnectionTime;
			this.maxConnectionTime = maxConnectionTime;
			this.maxIdleTime = maxIdleTime;
			this.brokenConnectionAction = brokenConnectionAction;
			this.reconnectionAction = reconnectionAction;
		}

		public int MaxDisconnectionTime
		{
			get
			{
				return this.maxDisconnectionTime;
			}
		}
		public int MaxConnectionTime
		{
			get
			{
				return this.maxConnectionTime;
			}
		}
		public int MaxIdleTime
		{
			get
			{
				return this.maxIdleTime;
			}
		}
		public BrokenConnectionAction BrokenConnectionAction
		{
			get
			{
				return this.brokenConnectionAction;
			}
		}
		public ReconnectionAction ReconnectionAction
		{
			get
			{
				return this.reconnectionAction;
			}
		}
	}
}
