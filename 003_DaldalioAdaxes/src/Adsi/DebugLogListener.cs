/*
 * Turns on file logging from a registry setting, reading the current user's hive first and the
 * local machine's only when that gives nothing. When the Enabled bit is set, Initialize opens a
 * UTF-8 log file and subscribes LoggerEventHandler to Logger.LoggerEvent. From then on, each
 * logged message is written with a timestamp and a type tag, and the file is flushed. Initialize
 * must run before anything is logged. Any failure opening the file is swallowed, so logging simply
 * stays off.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi
{
	internal static class DebugLogListener
	{
		/// <summary>
		/// Set only by Initialize. The handler is subscribed after this is assigned, so the handler
		/// never sees it null.
		/// </summary>
		private static StreamWriter writer;
		
		private static Options options;

		private const string LoggingValueName = "Logging";
		
		[Flags]
		private enum Options
		{
			None = 0,
			Enabled = 0x1,
			AppendLog = 0x2
		}
		
		internal static void Initialize()
		{
			options = GetOptions(Registry.CurrentUser);
			
			// Only an all-zero result falls back to the machine hive. For example, a user value of
			// 2 (AppendLog without Enabled) stops the fallback and leaves logging off.
			if (options == Options.None)
				options = GetOptions(Registry.LocalMachine);
			
			if ((options & Options.Enabled) != Options.None)
			{
				var assembly = Assembly.GetExecutingAssembly();
				var myProcess = Process.GetCurrentProcess();
				// The relative name resolves against the current directory, e.g.
				// "module.dll(process).log".
				var logName = string.Concat(assembly.ManifestModule.Name, "(", myProcess.ProcessName, ").log");
				
				try
				{
					// Without AppendLog the existing file is overwritten.
					bool append = ((options & Options.AppendLog) != Options.None);
					writer = new StreamWriter(logName, append, Encoding.UTF8);
					Logger.LoggerEvent += LoggerEventHandler;
					Logger.Log(MessageType.Information, string.Format(CultureInfo.InvariantCulture, DebugStrings.DebugLogListener_LoggingStarted, assembly.GetName().Version, myProcess.MainModule.FileName));
				}
				catch (UnauthorizedAccessException) {}
				catch (ArgumentException) {}
				catch (IOException) {}
				catch (SecurityException) {}
			}
		}

		private static void LoggerEventHandler(object sender, LoggerEventArgs e)
		{
			switch (e.Type)
			{
				case MessageType.Error:
					writer.WriteLine("{0}: [ERROR]: {1}", DateTime.Now, e.Message);
				break;
				case MessageType.Warning:
					writer.WriteLine("{0}: [WARNING]: {1}", DateTime.Now, e.Message);
				break;
				case MessageType.Information:
					writer.WriteLine("{0}: [INFO]: {1}", DateTime.Now, e.Message);
				break;
				default:
					writer.WriteLine("{0}: {1}", DateTime.Now, e.Message);
				break;
			}
			
			// Flushing after every line keeps the file complete if the process ends abruptly.
			writer.Flush();
		}

		// A hive the platform does not have (null where there is no registry) is read as no options.
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
			Justification = "Object will be diposed later")]
		private static Options GetOptions(RegistryKey registryHive)
		{
			try
			{
				using (var key = registryHive?.OpenSubKey(@"SOFTWARE\Microsoft\ADs\Providers\Adaxes", false))
				{
					if (key != null)
						return (Options)((int?)key.GetValue(LoggingValueName)).GetValueOrDefault();
				}
			}
			catch (ArgumentException) {}
			catch (SecurityException) {}
			catch (IOException) {}
			catch (UnauthorizedAccessException) {}
			catch (InvalidOperationException) {}
			catch (InvalidCastException) {}
			
			return Options.None;
		}
	}
}
