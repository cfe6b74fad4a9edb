/*
 * Runs a configuration backup from the console and adds a backupCredentials option to whatever
 * options a subclass supplies. Execute prepares, stops the service, runs each processor in list
 * order, then cleans up and restarts the service. Every failure is logged before it is rethrown. A
 * non-BackupRestoreException thrown by a processor is rethrown as a BackupRestoreException. On
 * success, the backup file path is recorded as the most recent one and a completion message is
 * printed.
 */
namespace Daldalio.Adaxes.BackupRestore
{
	using System;
	using System.Collections.Generic;

	using Daldalio.Adaxes.Utils.CommandLine;
    using Daldalio.Adaxes.Utils.SystemLog;
	using Daldalio.Adaxes.WinForms.Common.Utils;

	#region BackupCommandBase

	public abstract class BackupCommandBase : BackupRestoreConsoleCommandBase
	{
		#region Constructors.

		protected BackupCommandBase(ICollection<string> keys,
			ICollection<CommandLineArgument> possibleArguments,
			ICollection<CommandLineOption> possibleOptions)
			: base(keys, possibleArguments,
			AddPossibleBackupOptions(possibleOptions))
		{
		}

		#endregion

		#region Overrides.

		/// <summary>
		/// Returns true only if an option whose name ordinally equals "backupCredentials" was
		/// given. The match is case-sensitive.
		/// </summary>
		protected override bool GetBackupCredentialsParameter()
		{
			foreach (CommandLineOption option in this.SpecifiedOptions)
			{
				if (string.Equals(optionBackupCredentials, option.Name, System.StringComparison.Ordinal))
					return true;
			}
			return false;
		}

		/// <summary>
		/// A backup never restores approval requests, so this flag is always false here.
		/// </summary>
		protected override bool GetRestoreApprovalRequestsParameter()
		{
			return false;
		}

		protected override void Execute(BackupRestoreContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

            Console.Write(Resources.Strings.BackingUpConfiguration);

			using (new ProgressIndicator())
			{
				try
				{
					// Preparation fails before the service is stopped, so the exception is
					// rethrown without cleanup or restart.
					BackupRestoreHelper.PrepareToBackup(context);
				}
				catch (Exception exception)
				{
					Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
					{
						Exception = exception
					});
					throw;
				}
				try
				{
					// If stopping fails, Backup, cleanup and the restart are all skipped.
					BackupRestoreHelper.StopService("Daldalio Adaxes Service");
				}
				catch (BackupRestoreException exception)
				{
					Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
					{
						Exception = exception
					});
					throw;
				}
				try
				{
					Backup(context);
				}
				finally
				{
					try
					{
						BackupRestoreHelper.CleanupAfterBackup(context);
					}
					catch (Exception exception)
					{
						Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
						{
							Exception = exception
						});
						throw;
					}
					try
					{
						BackupRestoreHelper.StartService("Daldalio Adaxes Service");
					}
					catch (BackupRestoreException exception)
					{
						Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
						{
							Exception = exception
						});
						throw;
					}
				}
			}

			// Reached only when every step above succeeded.
			BackupFileNameHelper.SetRecentBackupFileName(context.BackupFilePath);

            Console.WriteLine(Resources.Strings.ConfigurationBackedUp);
		}
		#endregion

		#region Private Methods.

		private void Backup(BackupRestoreContext context)
		{
			try
			{
				// Processors run in the order the base class lists them. The first failure stops
				// the loop.
				for (int i = 0; i < Processors.Count; i++)
				{
					Processors[i].Backup(context);
				}
			}
			catch (BackupRestoreException exception)
			{
				Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
				{
					Exception = exception
				});
				throw;
			}
			catch (Exception exception)
			{
				Logger.Log(LogMessagesBackupRestore.UnhandledException, new LogMessageOptions
				{
					Exception = exception
				});
				// The new exception keeps only the message; the original exception type is lost.
				throw new BackupRestoreException(exception.Message);
			}
		}

		/// <summary>
		/// Copies the given options so the caller's collection is not changed, and treats null as
		/// empty. The backupCredentials option is always appended last.
		/// </summary>
		private static ICollection<CommandLineOption> AddPossibleBackupOptions(ICollection<CommandLineOption> options)
		{
			List<CommandLineOption> result = options == null
				? new List<CommandLineOption>()
				: new List<CommandLineOption>(options);
			// The option's name and its only key are the same string, and it takes no arguments.
			CommandLineOption possibleBackupCredentialsParameterOption = new CommandLineOption(optionBackupCredentials,
				Resources.Strings.BackupCredentialsOptionDescription, new string[] { optionBackupCredentials },
				false, new CommandLineArgument[0]);
			result.Add(possibleBackupCredentialsParameterOption);
			return result;
		}

		#endregion

		#region Private Constants.

		private const string optionBackupCredentials = "backupCredentials";
		#endregion
	}

	#endregion BackupCommandBase
}
