using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Daldalio.Adaxes.Management
{
	#region AttributeFriendlyNamesCache

	/// <summary>
	/// Кэш имён атрибутов.
	/// </summary>
	internal class AttributeFriendlyNamesCache : IAttributeFriendlyNamesCache
	{
		#region Singleton

		private static readonly object instanceSyncRoot = new object();
		private static AttributeFriendlyNamesCache instance;

		/// <summary>
		/// Интервал, в течение которого кэш не проверяется на обновления.
		/// </summary>
		private static readonly TimeSpan noCheckCachePeriod = TimeSpan.FromMinutes(2);

		/// <summary>
		/// Кэш.
		/// </summary>
		private CacheInfo cacheInfo;

		#endregion

		/// <summary>
		/// Язык по умолчанию.
		/// </summary>
		private const string defaultLanguage = "eng";

		/// <summary>
		/// Данные кэша.
		/// </summary>
		private class CacheInfo
		{
			private readonly ReadOnlyDictionary<string, AttributeFriendlyNamesCacheItem> items;
			private readonly long lastKnownUsnChanged;
			private DateTime lastCheckTime;

			//--------------------------------------------------
			/// <summary>
			/// Создать кэш на основе переданных данных.
			/// </summary>
			/// <param name="items">Данные имён атрибутов, сгруппированные по языкам.</param>
			/// <param name="lastKnownUsnChanged">USN последнего обновления.</param>
			public CacheInfo(Dictionary<string, AttributeFriendlyNamesCacheItem> items, long lastKnownUsnChanged)
			{
				// The caller's dictionary is wrapped, not copied, so it must not be changed after
				// it is handed over; ReadCacheInfo drops its reference right away.
				this.items = new ReadOnlyDictionary<string, AttributeFriendlyNamesCacheItem>(items);
				this.lastKnownUsnChanged = lastKnownUsnChanged;
				this.lastCheckTime = DateTime.Now;
			}

			//--------------------------------------------------
			/// <summary>
			/// USN данных кэша.
			/// </summary>
			public long LastKnownUsnChanged
			{
				get { return this.lastKnownUsnChanged; }
			}

			//--------------------------------------------------
			/// <summary>
			/// Получить данные для определённого языка.
			/// </summary>
			public AttributeFriendlyNamesCacheItem GetItem(string language)
			{
				AttributeFriendlyNamesCacheItem item;
				return this.items.TryGetValue(language, out item) ? item : null;
			}

			//--------------------------------------------------
			/// <summary>
			/// Проверить, требовать ли с момента последней проверки обновить кэш.
			/// </summary>
			public bool NeedCheck()
			{
				// Locked because lastCheckTime is rewritten by ReniewLastCheckTime while other
				// threads read it; a DateTime read is not guaranteed atomic.
				lock (this)
				{
					// Example: checked at 10:00, NeedCheck stays false until just after 10:02, so
					// calls in between never touch the directory.
					return this.lastCheckTime.Add(noCheckCachePeriod) < DateTime.Now;
				}
			}

			//--------------------------------------------------
			/// <summary>
			/// Обновить время последней проверки, чтобы в течение 
			/// определённого интервала не производить дополнительные проверки.
			/// </summary>
			public void ReniewLastCheckTime()
			{
				lock (this)
				{
					this.lastCheckTime = DateTime.Now;
				}
			}
		}

		#region IAttributeFriendlyNamesCache implementation

		//--------------------------------------------------
		/// <summary>
		/// USN данных кэша.
		/// </summary>
		public long LastUsnChanged
		{
			// May rebind and reload when the check interval has run out, so reading this property
			// can hit the directory.
			get { return this.GetUsnChanged(); }
		}

		//--------------------------------------------------
		/// <summary>
		/// Обновить кэш, если требуется.
		/// </summary>
		public void EnsureCacheIsUpToDate()
		{
			// Passing true skips the two-minute grace period, so the USN is always reread here.
			this.GetCacheInfo(true);
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить отображаемое имя атрибута из кэша.
		/// </summary>
		/// <param name="attrName">Имя атрибута.</param>
		/// <param name="objectType">Тип объекта.</param>
		/// <param name="cultureInfo">Информация о локализации.</param>
		public string GetFriendlyName(string attrName, string objectType, CultureInfo cultureInfo = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attrName, "attrName");

			var item = this.GetItem(cultureInfo);
			if (item == null)
				return null;

			string result;
			return item.TryGetFriendlyName(attrName, objectType, out result) ? result : null;
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить таблицу соответствий типам объектов для имени атрибута.
		/// </summary>
		public IReadOnlyDictionary<string, string> GetTypeSpecificFriendlyNames(string attrName, CultureInfo cultureInfo = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attrName, "attrName");

			var item = this.GetItem(cultureInfo);
			return item == null ? null : item.GetTypeSpecificFriendlyNames(attrName);
		}

		#endregion

		//--------------------------------------------------
		/// <summary>
		/// Получить кэш имён атрибутов.
		/// </summary>
		public static AttributeFriendlyNamesCache Instance
		{
			get
			{
				// Double-checked creation; the barrier below keeps the constructed object from
				// being published before its fields are written.
				if (instance == null)
				{
					lock (instanceSyncRoot)
					{
						if (instance == null)
						{
							var value = new AttributeFriendlyNamesCache();

							// Барьер для избежания переупорядочивания
							Thread.MemoryBarrier();

							instance = value;
						}
					}
				}
				return instance;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить текущий USN.
		/// </summary>
		public long GetUsnChanged()
		{
			return this.GetCacheInfo(false).LastKnownUsnChanged;
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить кэш для определённого языка.
		/// </summary>
		public AttributeFriendlyNamesCacheItem GetItem(string language)
		{
			return this.GetCacheInfo(false).GetItem(language);
		}

		//--------------------------------------------------
		/// <summary>
		/// Сбросить кэш у всех
		/// </summary>
		public void ResetCache()
		{
			lock (this)
			{
				// The next GetCacheInfo call then finds null and rebuilds from the directory
				// regardless of the USN.
				this.cacheInfo = null;
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить кэш для определённого языка.
		/// </summary>
		private AttributeFriendlyNamesCacheItem GetItem(CultureInfo cultureInfo)
		{
			var language = (cultureInfo ?? CultureInfo.CurrentCulture).ThreeLetterISOLanguageName;
			// Falls back to the "eng" set when the requested language has no names; null only when
			// neither exists.
			return this.GetItem(language) ?? this.GetItem(defaultLanguage);
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить текущий кэш.
		/// </summary>
		/// <param name="forceValidityCheck">Если <c>false</c>, то не производить проверку 
		/// текущего кэша на актуальность в течение определённого интервала. В этом случае в 
		/// качестве кэша возвращается кэш, созданный при последнем обращении.</param>
		private CacheInfo GetCacheInfo(bool forceValidityCheck)
		{
			CacheInfo info;
			// Only the reference swap is locked; the directory reads below run outside the lock,
			// so two threads may rebuild at once and the last write wins, which is harmless since
			// both read the same data.
			lock (this)
			{
				info = this.cacheInfo;
			}

			Adsi.IAdmObject settingsObj;
			if (info != null)
			{
				if (!forceValidityCheck && !info.NeedCheck())
					return info;

				settingsObj = GetConfigurationSetSettings();
				
				// Сначала проверяем изменился ли USN. Если нет, обновляем время последней проверки
				// и возвращаем кэш.
				var usn = ReadUsnChanged(settingsObj);
				// Compares the combined value from ReadUsnChanged, so a new assembly file also
				// counts as a change even if the directory USN is the same.
				if (info.LastKnownUsnChanged == usn)
				{
					// Restarts the two-minute window so the next quiet period again avoids
					// binding.
					info.ReniewLastCheckTime();
					return info;
				}
			}
			else
			{
				settingsObj = GetConfigurationSetSettings();
			}

			// Если имена отсутствуют, или USN изменился, создаём кэш заново.
			info = ReadCacheInfo(settingsObj);

			// Окончательно запоминаем в кэше
			lock (this)
			{
				this.cacheInfo = info;
			}

			return info;
		}

		//--------------------------------------------------
		/// <summary>
		/// Создать кэш на основе текущих данных о переводах имён атрибутов.
		/// </summary>
		/// <param name="admObj">Объект, через который можно получить соответствующие данные.</param>
		private static CacheInfo ReadCacheInfo(Adsi.IAdmObject admObj)
		{
			var ops = (Interop.Adsi.Management.IAdmAttributeFriendlyNamesOps)admObj;

			// The USN is read before the names, so a change made while reading yields a newer USN
			// on the next check and a reload.
			var lastUsnChanged = ReadUsnChanged(admObj);

			var languages = ops.GetLanguages();
			var friendlyNamesMap = new Dictionary<string, AttributeFriendlyNamesCacheItem>(
				languages.Length, StringComparer.OrdinalIgnoreCase);

			foreach (var lang in languages)
			{
				// The map ignores case, so languages differing only in case keep the first one
				// returned.
				if (friendlyNamesMap.ContainsKey(lang))
					continue;

				var admItems = ops.GetAttributeFriendlyNames(lang,
					default(Interop.Adsi.Management.ADM_GETATTRFRIENDLYNAMESMODE_ENUM));
				// Languages with no names are left out, which lets GetItem fall back to the
				// default language.
				if (admItems.Length == 0)
					continue;

				friendlyNamesMap.Add(lang, new AttributeFriendlyNamesCacheItem(admItems));
			}

			return new CacheInfo(friendlyNamesMap, lastUsnChanged);
		}

		//--------------------------------------------------
		/// <summary>
		/// Прочитать USN данных.
		/// </summary>
		private static long ReadUsnChanged(Adsi.IAdmObject obj)
		{
			const Interop.Adsi.DataTypes.IADsLargeInteger defaultValue = null;
			var usn = Adsi.Utils.AdsiHelper.GetAttributeValue(obj, "uSNChanged", defaultValue, false);

			// With no uSNChanged value this returns 0 before mixing in the assembly time, so every
			// cache built this way compares equal to the next read of 0.
			if (usn == null)
				return 0;

			var result = Adsi.AdsLargeInteger.ToInt64(usn);

			// Помимо данных, кэш должен зависеть также и от версии программы. Для этого
			// используется время создания файла исполняемой сборки.
			try
			{
				var assemblyPath = Assembly.GetExecutingAssembly().Location;
				// XOR with the assembly file's creation time makes the key change when the program
				// file is replaced, e.g. usn 5000 XOR file time gives a different key after
				// reinstall.
				result ^= File.GetCreationTime(assemblyPath).ToFileTime();
			}
			catch (Exception) { }
				
			return result;
		}

		//--------------------------------------------------
		/// <summary>
		/// Получить объект "Configuration Set Settings".
		/// </summary>
		private static Adsi.IAdmObject GetConfigurationSetSettings()
		{
			return Adsi.AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, null, false, null);
		}
	}

	#endregion
}
