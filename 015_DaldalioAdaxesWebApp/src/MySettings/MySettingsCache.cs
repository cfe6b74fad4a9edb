/*
 * Keeps settings DTOs in memory, one per pair of user SID and configuration name, in a container
 * registered as a single shared instance. SetSettings wraps a value in a MySettingsCacheItem that
 * reports itself expired one minute after it was set. The base container is built with a
 * four-minute cleanup period. GetSettings returns the stored DTO when TryGet finds the key and
 * null otherwise, so a caller must cope with a miss and load the value elsewhere.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.MySettings.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.MySettings
{
	[ServiceRegistration(typeof(IMySettingsCache), ServiceRegistrationScope.SingleInstance)]
	public class MySettingsCache: TempItemContainer<MySettingsCacheItem>, IMySettingsCache
	{
		private static readonly TimeSpan cleanupPeriod = TimeSpan.FromMinutes(4);
		private static readonly TimeSpan itemValidityPeriod = TimeSpan.FromMinutes(1);

		public MySettingsCache(ITimerFactory timerFactory)
			: base(timerFactory, cleanupPeriod)
		{
		}

		public MySettingsDto GetSettings(Sid userSid, string configName)
		{
			ExceptionHelper.ThrowIfNull(userSid, "userSid");
			ExceptionHelper.ThrowIfNullOrEmpty(configName, "configName");

			var itemKey = BuildItemKey(userSid, configName);

			MySettingsCacheItem item;

			if (TryGet(itemKey, out item))
			{
				return item.Settings;
			}

			return null;
		}

		public void SetSettings(Sid userSid, string configName, MySettingsDto value)
		{
			ExceptionHelper.ThrowIfNull(userSid, "userSid");
			ExceptionHelper.ThrowIfNullOrEmpty(configName, "configName");
			ExceptionHelper.ThrowIfNull(value, "value");

			var itemKey = BuildItemKey(userSid, configName);

			// The expiry is fixed when the value is set: a value set at time T reports IsExpired
			// only once the clock passes T plus one minute.
			var item = new MySettingsCacheItem(DateTime.Now.Add(itemValidityPeriod), itemKey, value);

			Set(item);
		}

		private static string BuildItemKey(Sid userSid, string configName)
		{
			// The SID's string form plus a colon plus the configuration name; for the
			// configuration "Main" the key is the SID text followed by ":Main".
			return userSid + ":" + configName;
		}
	}
}
