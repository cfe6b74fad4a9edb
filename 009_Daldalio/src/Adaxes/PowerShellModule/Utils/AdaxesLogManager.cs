using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using NLog;
using NLog.Config;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Utils
{
	using Logger = NLog.Logger;
	/// <summary>
	/// Represents an instrument for getting logger instances.
	/// </summary>
	internal static class AdaxesLogManager
	{
		private static readonly object factorySync = new object();
		private static readonly Dictionary<Type, Logger> registeredLoggers =
			new Dictionary<Type, Logger>();

		/// <summary>
		/// Assigned once under factorySync and only read afterwards, so a non-null value means
		/// setup has already run.
		/// </summary>
		private static LogFactory factory;

		/// <summary>
		/// Gets the logger for the type of the specified object.
		/// </summary>
		/// <param name="powerShellObject">The object to get logger for.</param>
		/// <returns>The logger.</returns>
		public static Logger GetLogger(IPowerShellObject powerShellObject)
		{
			EnsureInit(powerShellObject);
			Type type = powerShellObject.GetType();

			lock (registeredLoggers)
			{
				Logger logger;
				if (registeredLoggers.TryGetValue(type, out logger))
				{
					return logger;
				}

				// One logger per concrete type, named by its full type name so config rules can
				// match namespaces.
				logger = factory.GetLogger(type.FullName);
				registeredLoggers.Add(type, logger);

				return logger;
			}
		}

		private static void EnsureInit(IPowerShellObject powerShellObject)
		{
			if (factory != null)
			{
				//already inited
				return;
			}

			// The check is repeated inside the lock because another thread may have finished setup
			// while this one waited.
			lock (factorySync)
			{
				if (factory != null)
				{
					//already inited
					return;
				}

				// The factory is assigned before the config lookup, so when the file is absent it
				// stays unconfigured and writes nothing.
				factory = new LogFactory();

				string moduleDir = Path.GetDirectoryName(powerShellObject.SessionState.Module.Path);
				// For an assembly named "X" the file looked up is "X.dll.config" in the module's
				// directory.
				string loggingConfigFile = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name
					+ ".dll.config";
				string loggingConfigPath =
					Path.Combine(moduleDir, loggingConfigFile);

				if (!File.Exists(loggingConfigPath))
				{
					return; //file is absent => logging is disabled
				}

				factory.Configuration = new XmlLoggingConfiguration(loggingConfigPath);
			}
		}
	}

}
