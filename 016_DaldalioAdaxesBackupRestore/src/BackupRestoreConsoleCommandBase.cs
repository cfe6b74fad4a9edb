/*
 * Runs a backup or restore command from the console. Execute prints the title, optionally attaches
 * a log file to the static Logger, builds a context, runs the command and removes the temporary
 * directory even when the run fails. The constructor adds the logfile and serviceAdmin options to
 * the subclass's options, and the overrides read parsed values back by exact, case-sensitive name.
 * The service administrator credential comes from the serviceAdmin option, the current process
 * account, or a masked console prompt, in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.CommandLine;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore
{
	public abstract class BackupRestoreConsoleCommandBase : BackupRestoreCommandBase
	{
		private const string argumentLogFilePath = "logfilepath";
		private const string argumentPathToFile = "pathtofile";
		private const string argumentUsername = "username";
		private const string argumentPassword = "password";
		private const string optionLogFile = "logfile";
		private const string optionServiceAdmin = "serviceAdmin";

		protected BackupRestoreConsoleCommandBase(ICollection<string> keys, ICollection<CommandLineArgument> possibleArguments, ICollection<CommandLineOption> possibleOptions)
			: base(keys, possibleArguments, MergePossibleOptions(possibleOptions))
		{
		}

		protected override void Execute()
		{
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			Console.WriteLine(Strings.ApplicationTitleTemplate, version);
			Console.WriteLine();

			string? logFilePath = GetLogFilePath();

			FileLogListener? logFileListener = null;
			try
			{
				if (!string.IsNullOrEmpty(logFilePath))
				{
					try
					{
						// The log directory must already exist and is never created; if it is
						// missing, the command ends before any work starts.
						EnsureBaseDirectoryExist(logFilePath);
					}
					catch (BackupRestoreException ex)
					{
						Console.WriteLine(ex.Message);
						return;
					}

					try
					{
						// The listener opens the file with FileMode.Create, which truncates an
						// existing log; IO or access errors are printed and stop the command.
						logFileListener = new FileLogListener(logFilePath);
					}
					catch (IOException ex)
					{
						Console.WriteLine(ex.Message);
						return;
					}
					catch (UnauthorizedAccessException ex)
					{
						Console.WriteLine(ex.Message);
						return;
					}
				}

				try
				{
					// If CreateContext throws, no context exists and nothing is deleted; once it
					// exists, the inner finally removes the temp directory whatever Execute does.
					// The log listener is disposed only after that cleanup.
					BackupRestoreContext context = CreateContext();
					try
					{
						Execute(context);
					}
					finally
					{
						DeleteTmpDirectory(context);
					}
				}
				catch (BackupRestoreException ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
			finally
			{
				logFileListener?.Dispose();
			}
		}

		/// <summary>
		/// Accepts exactly one positional argument, named pathtofile and non-empty; two positional
		/// arguments or an empty value both throw with a message naming the path.
		/// </summary>
		protected override string GetBackupFilePath()
		{
			if (SpecifiedArguments.Count != 1 || !StringComparer.Ordinal.Equals(SpecifiedArguments[0].Name, argumentPathToFile) || string.IsNullOrEmpty(SpecifiedArguments[0].Value))
			{
				throw new BackupRestoreException(string.Format(CultureInfo.CurrentCulture, Strings.ArgumentNotSpecifiedTemplate, Strings.PathToFile));
			}
			return SpecifiedArguments[0].Value;
		}

		protected override IWaitServiceReadyCallback GetWaitServiceReadyCallBack()
		{
			return new ConsoleWaitServiceReadyCallback();
		}

		/// <summary>
		/// Only the first logfile option counts, and its first argument must be a non-empty
		/// logfilepath. Returns null when the option is absent, so nothing is logged to disk, and
		/// throws when the option is present without a path.
		/// </summary>
		private string? GetLogFilePath()
		{
			foreach (CommandLineOption option in SpecifiedOptions)
			{
				if (StringComparer.Ordinal.Equals(option.Name, optionLogFile))
				{
					if (option.SpecifiedArguments.Count == 0 || !StringComparer.Ordinal.Equals(option.SpecifiedArguments[0].Name, argumentLogFilePath) || string.IsNullOrEmpty(option.SpecifiedArguments[0].Value))
					{
						throw new BackupRestoreException(string.Format(CultureInfo.CurrentCulture, Strings.ArgumentNotSpecifiedTemplate, Strings.PathLogFile));
					}
					return option.SpecifiedArguments[0].Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Copies the caller's collection, or starts empty on null, so the original stays
		/// unchanged, then appends the pathtofile argument that GetBackupFilePath reads.
		/// </summary>
		protected static ICollection<CommandLineArgument> MergePossibleArguments(ICollection<CommandLineArgument>? arguments)
		{
			List<CommandLineArgument> mergedArgs = arguments == null
				? []
				: new(arguments);

			mergedArgs.Add(new CommandLineArgument(argumentPathToFile, true, Strings.PathToFile));

			return mergedArgs;
		}

		/// <summary>
		/// Same copy-and-append scheme: logfile takes alias l and one path, and serviceAdmin takes
		/// aliases u and user with a username and a password.
		/// </summary>
		private static ICollection<CommandLineOption> MergePossibleOptions(ICollection<CommandLineOption>? options)
		{
			List<CommandLineOption> mergedOptions = options == null
				? []
				: new(options);
			mergedOptions.Add(new CommandLineOption(optionLogFile, Strings.SpecifiesLogFileLocation, ["l"], false,
				new[] { new CommandLineArgument(argumentLogFilePath, true, Strings.PathLogFile) }));
			mergedOptions.Add(new CommandLineOption(optionServiceAdmin, Strings.DefaultServiceAdminDescription, ["u", "user"], false,
				new[]
				{
					new CommandLineArgument(argumentUsername, true, Strings.Username),
					new CommandLineArgument(argumentPassword, true, Strings.Password)
				}));
			return mergedOptions;
		}

		protected override NetworkCredential? GetServiceAdminCredential(ServiceInfo serviceInfo)
		{
			string? username = null;
			string? password = null;

			foreach (CommandLineOption option in SpecifiedOptions)
			{
				if (StringComparer.Ordinal.Equals(option.Name, optionServiceAdmin))
				{
					foreach (CommandLineArgument argument in option.SpecifiedArguments)
					{
						if (StringComparer.Ordinal.Equals(argumentUsername, argument.Name))
						{
							username = argument.Value;
						}
						if (StringComparer.Ordinal.Equals(argumentPassword, argument.Name))
						{
							password = argument.Value;
						}
					}
				}
			}

			NetworkCredential credential;
			// When a value is missing, the process account is tried first; if it is the default
			// administrator, null is returned. Any BackupRestoreException from that check leads to
			// the prompt instead. When a name repeats in the option, the last value wins.
			if (username == null || password == null)
			{
				try
				{
					BackupRestoreHelper.EnsureUserIsBackendAdministrator(serviceInfo, null);
					return null;
				}
				catch (BackupRestoreException)
				{
					credential = ReadCredentialsFromConsole();
				}
			}
			else
			{
				credential = PrincipalCracker.ToNetworkCredential2(username, password);
			}

			// Supplied or prompted credentials are always verified here; a failure propagates with
			// no second prompt.
			BackupRestoreHelper.EnsureUserIsBackendAdministrator(serviceInfo, credential);
			return credential;
		}

		/// <summary>
		/// PrincipalCracker splits the typed name into user and normalized domain; a
		/// FormatException becomes a BackupRestoreException so Execute prints it.
		/// </summary>
		private static NetworkCredential ReadCredentialsFromConsole()
		{
			Console.WriteLine(Strings.ProvideServiceAdminCredentials);
			Console.Write(Strings.UsernameColon);
			Console.Write(" ");
			string username;
			string domain;
			try
			{
				PrincipalCracker pc = new(Console.ReadLine());
				username = pc.Username;
				domain = pc.NormalizedDomainName;
			}
			catch (FormatException ex)
			{
				throw new BackupRestoreException(ex.Message);
			}

			Console.Write(Strings.PasswordColon);
			Console.Write(" ");
			// Hide the typed password

			int consoleCol = Console.CursorLeft;
			int consoleRow = Console.CursorTop;
			StringBuilder password = new();

			while (true)
			{
				ConsoleKeyInfo key = Console.ReadKey(true);
				if (key.Key == ConsoleKey.Enter)
				{
					Console.WriteLine();
					break;
				}
				if (key.Key == ConsoleKey.Backspace)
				{
					if (Console.CursorLeft == consoleCol && Console.CursorTop == consoleRow)
					{
						continue;
					}
					// At column 0 the last star ends the previous row. Writing the blank in the
					// last column advances the cursor to the next row, so the row is stepped up a
					// second time.
					if (Console.CursorLeft == 0)
					{
						// go to the bottom of the upper row manually since of the bug in Console class
						Console.CursorTop--;
						Console.CursorLeft = Console.BufferWidth - 1;
						Console.Write(' ');
						Console.CursorTop--;
						Console.CursorLeft = Console.BufferWidth - 1;
					}
					else
					{
						Console.CursorLeft--;
						Console.Write(' ');
						Console.CursorLeft--;
					}

					// The cursor is past the start, so a character exists to remove; typing a, b,
					// then backspace leaves a.
					password.Remove(password.Length - 1, 1);
				}
				else if (!char.IsControl(key.KeyChar))
				{
					Console.Write('*');
					password.Append(key.KeyChar);
				}
			}

			return new NetworkCredential(username, password.ToString(), domain);
		}

		/// <summary>
		/// Checks only that the parent directory exists. A bare name like backup.log has an empty
		/// directory part and passes. An ArgumentException from path parsing is reported as an
		/// invalid path.
		/// </summary>
		protected static void EnsureBaseDirectoryExist(string path)
		{
			// Removed InvalidPathChars check since it does not take into account "?"
			// for UNC paths like "\\?\UNC\Server\Share"
			// https://learn.microsoft.com/en-us/dotnet/core/compatibility/core-libraries/10.0/path-getdirectoryname-unc-root
			try
			{
				string directory = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
				{
					throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.ErrorDirectoryNotExistTemplate, directory));
				}
			}
			catch (ArgumentException)
			{
				throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.ErrorPathInvalidTemplate, path));
			}
		}
		/// <summary>
		/// Copies Logger events into a UTF-8 file while it lives; disposing it detaches it from the
		/// static event.
		/// </summary>
		private sealed class FileLogListener : IDisposable
		{
			private StreamWriter? writer;
			private bool disposed;

			public FileLogListener(string logFilePath)
			{
				// the file stream will be closed by writer
				FileStream fs = File.Open(logFilePath, FileMode.Create);
				writer = new StreamWriter(fs, Encoding.UTF8);
				Logger.LoggerEvent += Logger_LoggerEvent;
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			private void Dispose(bool disposing)
			{
				if (disposed)
				{
					return;
				}

				if (disposing)
				{
					// Unsubscribing before disposing the writer keeps later events from reaching a
					// null writer.
					Logger.LoggerEvent -= Logger_LoggerEvent;
					writer?.Dispose();
					writer = null;
				}
				disposed = true;
			}

			private void Logger_LoggerEvent(object? sender, LoggerEventArgs e)
			{
				// An attached exception is written in full instead of the message. Error and
				// Warning use the error template, and other types use the info template.
				if (e.Exception != null)
				{
					switch (e.Type)
					{
						case MessageType.Error:
							writer!.WriteLine(Strings.LogErrorTemplate, DateTime.Now, e.Exception.ToString());
							break;
						case MessageType.Warning:
							writer!.WriteLine(Strings.LogErrorTemplate, DateTime.Now, e.Exception.ToString());
							break;
						default:
							writer!.WriteLine(Strings.LogInfoTemplate, DateTime.Now, e.Exception.ToString());
							break;
					}
				}
				else
				{
					switch (e.Type)
					{
						case MessageType.Error:
							writer!.WriteLine(Strings.LogErrorTemplate, DateTime.Now, e.Message);
							break;
						case MessageType.Warning:
							writer!.WriteLine(Strings.LogErrorTemplate, DateTime.Now, e.Message);
							break;
						default:
							writer!.WriteLine(Strings.LogInfoTemplate, DateTime.Now, e.Message);
							break;
					}
				}

				// Flushing after each entry keeps the file current if the process ends abruptly.
				writer!.Flush();
			}
		}
	}
}
