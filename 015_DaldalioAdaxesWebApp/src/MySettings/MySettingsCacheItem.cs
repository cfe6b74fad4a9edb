/*
 * Holds one cached settings value with its key and an absolute expiry time, all fixed at
 * construction. A null settings value and a null or empty key are rejected. IsExpired checks the
 * expiry against the local clock on every read, so one item changes from live to expired without
 * being touched.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.MySettings.Dto;

namespace Daldalio.Adaxes.Web.App.MySettings
{
	public class MySettingsCacheItem: ITempItemHolder
	{
		private readonly DateTime expirationTime;
		private readonly string key;
		private readonly MySettingsDto settings;

		public MySettingsCacheItem(DateTime expirationTime, string key, MySettingsDto settings)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(key, "key");
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}

			this.expirationTime = expirationTime;
			this.key = key;
			this.settings = settings;
		}

		public bool IsExpired
		{
			// Strictly less than, so at the exact expiry instant the item still counts as live.
			get { return this.expirationTime < DateTime.Now; }
		}

		public string Key
		{
			get { return this.key; }
		}

		public MySettingsDto Settings
		{
			get { return this.settings; }
		}
	}
}
