using System;
using System.Collections.Generic;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Management;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes
{
	/// <summary>
	/// Кэш настроек программы.
	/// </summary>
	internal sealed class ConfigurationParameterCache : IDisposable
	{
		/// <summary>
		/// Данные кэша, заменяемые при изменениях в кэше.
		/// </summary>
		private class CacheData
		{
			private readonly IDictionary<string, object> modifiedParameters;
			private readonly long usnChanged;

			public CacheData()
			{
				// В отличае, например, от AttributeFriendlyNameCache, здесь не создётся
				// ReadOnlyDictionary, т.к. класс ConfigurationParameterCache является внутренним,
				// а значит можно без опасений использовать изменяемую версию.

				this.modifiedParameters = new Dictionary<string, object>();
				// USN 0 ensures the first EnsureUpToDate loads unless the directory reports 0;
				// until then defaults are returned.
				this.usnChanged = 0;
			}

			public CacheData(IDictionary<string, object> modifiedParameters, long usnChanged)
			{
				this.usnChanged = usnChanged;
				// The dictionary is kept as given and read without locks, so it must not be
				// changed after being stored.
				this.modifiedParameters = modifiedParameters;
			}

			public IDictionary<string, object> ModifiedModifiedParameters
				{ get { return this.modifiedParameters; } }

			public  long UsnChanged
				{ get { return this.usnChanged; } }
		}

		private static readonly object instanceSyncRoot = new object();
		private static readonly TimeSpan defaultReloadCacheTimeInterval = TimeSpan.FromMinutes(5);

		private static ConfigurationParameterCache instance;

		/// <summary>
		/// Текущие данные кэша. Объект с уже установленными значениями, 
		/// который может регулярно заменяться новым.
		/// </summary>
		private volatile CacheData currentData = new CacheData();

		/// <summary>
		/// Задание для обновления кэша.
		/// </summary>
		private readonly ReloadCacheTask reloadCacheTask;

		public ConfigurationParameterCache(TimeSpan reloadCacheInterval)
		{
			this.reloadCacheTask = new ReloadCacheTask(this);
			TaskManager.Instance.RegisterPeriodicalTask(this.reloadCacheTask, reloadCacheInterval);
			ConfigurationParameterProvider.ParametersChanged += this.ConfigurationParameterProvider_ParametersChanged;
		}

		public void Dispose()
		{
			TaskManager.Instance.UnregisterPeriodicalTask(this.reloadCacheTask);
			ConfigurationParameterProvider.ParametersChanged -= this.ConfigurationParameterProvider_ParametersChanged;
		}

		public static ConfigurationParameterCache Instance
		{
			get
			{
				if (instance == null)
				{
					lock (instanceSyncRoot)
					{
						if (instance == null)
						{
							var value = new ConfigurationParameterCache(defaultReloadCacheTimeInterval);
				
							// Barrier to prevent reordering of operations
                            Thread.MemoryBarrier();
							
							instance = value;

							// Subscribed once, inside the creation block, so Dispose runs for the
							// single instance at service stop.
							Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
						}
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Вернуть значение определённого параметра.
		/// </summary>
		/// <param name="parameterName">Имя параметра.</param>
		public object GetParameter(string parameterName)
		{
			object value;
			// Parameters absent from the stored set fall back to the provider's default value.
			return !this.currentData.ModifiedModifiedParameters.TryGetValue(parameterName, out value) ? 
				ConfigurationParameterProvider.GetDefaultValue(parameterName) : value;
		}

		/// <summary>
		/// Гарантирует что данные в кэше актуальны.
		/// </summary>
		public void EnsureUpToDate()
		{
			var obj = AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, null, false, new string[] { "uSNChanged" });
			// A missing uSNChanged reads as 0, which equals the initial data, so nothing is loaded
			// in that case.
			var newUsn = AdsLargeInteger.ToInt64(AdsiHelper.GetAttributeValue<AdsLargeInteger>(obj, "uSNChanged", new AdsLargeInteger(), false));
			var data = this.currentData;

			if (newUsn == data.UsnChanged)
				return;

			// Two threads may both reload; either result holds the same data, so the last
			// assignment winning is harmless.
			this.currentData = new CacheData(ConfigurationParameterProvider.GetModifiedParameters(obj), newUsn);
		}

		/// <summary>
		/// Обновляет данные в кэше и ведёт лог, если возникла ошибка при обновлении.
		/// </summary>
		private void EnsureUpToDateSafe()
		{
			try
			{
				this.EnsureUpToDate();
			}
			catch (Exception ex)
			{
				Logger.Log(Utils.SystemLog.LogMessagesService.ErrorReloadConfigParamCache, 
					new LogMessageOptions { Exception = ex }, (object)null);
			}
		}

		// Нужно для остановки периодического обновления кэша при остановке сервиса
		private static void Initializer_ServiceShuttingDown(object sender, EventArgs eventArgs)
		{
			instance.Dispose();
		}

		#region ReloadCacheTask

		private class ReloadCacheTask : Task
		{
			private readonly ConfigurationParameterCache owner;
			private const string taskName = "ConfigurationParameterCache.ReloadCacheTask";

			public ReloadCacheTask(ConfigurationParameterCache owner)
			{
				this.owner = owner;
			}

			public override TaskExecutionMode ExecutionMode
				{ get { return TaskExecutionMode.ThreadPool; } }

			public override void Execute()
			{
				// Errors here go to the task manager, whereas the change handler below logs them
				// through EnsureUpToDateSafe.
				this.owner.EnsureUpToDate();
			}

			public override string ToString()
			{
				return taskName;
			}
		}
		#endregion

		/// <summary>
		/// Принудительно обновляет данные кэша при изменении параметров в 
		/// <see cref="ConfigurationParameterProvider"/>.
		/// </summary>
		private void ConfigurationParameterProvider_ParametersChanged(object sender, EventArgs eventArgs)
		{
			// Runs on the thread pool so the code raising ParametersChanged does not wait for the
			// directory read.
			ThreadPool.QueueUserWorkItem(_ =>
			{
				this.EnsureUpToDateSafe();
			});
		}
	}
}
