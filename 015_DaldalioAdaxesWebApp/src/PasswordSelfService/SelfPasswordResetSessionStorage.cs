/*
 * Keeps self-service password reset sessions in a random-key, self-cleaning container. It exposes
 * add, lookup, renewal and listing through ISelfPasswordResetSessionStorage, forwarding each call
 * to the base class.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	using System;

	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Core.Utils;
	using Daldalio.Adaxes.Web.Core.Utils.Logging;

	public class SelfPasswordResetSessionStorage : RandomKeySelfCleaningContainer<SelfPasswordResetSession>,
		ISelfPasswordResetSessionStorage
	{
		public SelfPasswordResetSessionStorage(ITimerFactory timerFactory, TimeSpan cleanupInterval, int keyLength, ILogger logger)
			: base(timerFactory, cleanupInterval, keyLength, logger)
		{
		}

		/// <summary>
		/// Updates the stored session through ModifyItem, passing the lifetime along and using the
		/// private overload below as the change.
		/// </summary>
		public void CheckCaptcha(string key, TimeSpan sessionLifeTime)
		{
			ModifyItem(key, sessionLifeTime, CheckCaptcha);
		}

		/// <summary>
		/// Sets the captcha flag on the given session and returns that same instance for ModifyItem
		/// to store.
		/// </summary>
		private SelfPasswordResetSession CheckCaptcha(SelfPasswordResetSession session)
		{
			session.IsCaptchaChecked = true;
			return session;
		}

		string ISelfPasswordResetSessionStorage.Add(SelfPasswordResetSession session, TimeSpan lifeTime)
		{
			return base.Add(session, lifeTime);
		}

		void ISelfPasswordResetSessionStorage.Add(string key, SelfPasswordResetSession session, TimeSpan lifeTime)
		{
			base.Add(key, session, lifeTime);
		}

		bool ISelfPasswordResetSessionStorage.TryGetValue(string key, out SelfPasswordResetSession captchaText)
		{
			return base.TryGetValue(key, out captchaText);
		}

		bool ISelfPasswordResetSessionStorage.Renew(string key)
		{
			return base.Renew(key);
		}

		System.Collections.Generic.Dictionary<string, SelfPasswordResetSession> ISelfPasswordResetSessionStorage.GetItems()
		{
			return base.GetItems();
		}
	}
}
