/*
 * Shared restore logic for console commands. Execute stops the service, runs every processor's
 * Restore in reverse list order and starts the service again even when the restore fails. If any
 * processor fails, the failed processor and every processor already restored are rolled back, and
 * the error is rethrown. RestoreComplete runs only once every processor has restored. The
 * restoreApprovalRequests option is added to whatever options a subclass passes in.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.BackupRestore.Processors;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.CommandLine;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BackupRestore.Interop;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.BackupRestore.Resources;

namespace Daldalio.Adaxes.BackupRestore
{
   public abstract class RestoreCommandBase : BackupRestoreConsoleCommandBase
   {
      private const string optionRestoreApprovalRequests = "restoreApprovalRequests";

      protected RestoreCommandBase(ICollection<string> keys, ICollection<CommandLineArgument> possibleArguments, ICollection<CommandLineOption> possibleOptions) :
         base(keys, possibleArguments, AddPossibleRestoreOptions(possibleOptions))
      {
      }

      /// <summary>
      /// Restore commands never ask for a credentials backup.
      /// </summary>
      protected override bool GetBackupCredentialsParameter()
      {
         return false;
      }
      
      protected override bool GetRestoreApprovalRequestsParameter()
      {
         // The flag is set when the restoreApprovalRequests option appears among the specified
         // options, matched by ordinal, case-sensitive comparison of the option name.
         foreach (CommandLineOption option in SpecifiedOptions)
         {
            if (StringComparer.Ordinal.Equals(optionRestoreApprovalRequests, option.Name))
            {
               return true;
            }
         }

         return false;
      }
      
      protected override void Execute(BackupRestoreContext context)
      {
         Console.Write(Strings.RestoringConfiguration);
         using (new ProgressIndicator())
         {
            try
            {
               // A failure to stop the service is logged and rethrown, so no processor runs
               // against a running service.
               BackupRestoreHelper.StopService(ServiceInfo.AdaxesServiceName);
            }
            catch (BackupRestoreException ex)
            {
               Logger.Log(
                  LogMessagesBackupRestore.UnhandledException,
                  new LogMessageOptions() { Exception = ex });
               throw;
            }

            try
            {
               Restore(context);
            }
            finally
            {
               // Start AdaxesService 
               try
               {
                  // Runs in the finally block so the service is restarted after both success and
                  // failure; if Restore had already thrown, an exception thrown here replaces it.
                  BackupRestoreHelper.StartService(ServiceInfo.AdaxesServiceName);
               }
               catch (BackupRestoreException ex)
               {
                  Logger.Log(
                     LogMessagesBackupRestore.UnhandledException,
                     new LogMessageOptions() { Exception = ex });
                  throw;
               }
            }
         }

         Console.WriteLine(Strings.ConfigurationRestored);
      }

      private void Restore(BackupRestoreContext context)
      {
         // Processors restore from the last index down to the first, the reverse of their list
         // order.
         for (int i = Processors.Count - 1; i >= 0; --i)
         {
            IBackupRestoreProcessor processor = Processors[i];
            BackupRestoreException ex = null;
            try
            {
               processor.Restore(context);
            }
            // We have to catch BackupRestoreException and all other exception types to prevent
            // restore operation from throwing an exception in the middle of the operation,
            // thus leaving data in an inconsistent state.
            catch (BackupRestoreException be)
            {
               Logger.Log(
                  LogMessagesBackupRestore.UnhandledException,
                  new LogMessageOptions() { Exception = be });
               ex = be;
            }
            catch (Exception e)
            {
               Logger.Log(
                  LogMessagesBackupRestore.UnhandledException,
                  new LogMessageOptions() { Exception = e });
               // A non-BackupRestoreException failure is logged and then wrapped, keeping only its
               // message, so callers see one exception type.
               ex = new BackupRestoreException(e.Message);
            }
            if (ex != null)
            {
               // For example, with four processors restored in the order 3, 2, 1, a failure at
               // index 1 rolls back indices 1, 2 and 3, which are the failed one and those already
               // restored.
               RollbackRestore(context, i);
               throw ex;
            }
         }

         // RestoreComplete is reached only after every processor restored without error, and it is
         // also called in reverse order.
         for (int i = Processors.Count - 1; i >= 0; --i)
         {
            Processors[i].RestoreComplete(context);
         }
      }

      private void RollbackRestore(BackupRestoreContext context, int processorIndex)
      {
         Logger.Log(LogMessagesBackupRestore.RollingBackRestore);

         for (int i = processorIndex; i < Processors.Count; ++i)
         {
            // Rollback runs upward from the failed index, so any exception thrown here stops the
            // loop and skips the RestoreRolledBack log entry.
            Processors[i].RollBackRestore(context);
         }

         Logger.Log(LogMessagesBackupRestore.RestoreRolledBack);
      }

      private static ICollection<CommandLineOption> AddPossibleRestoreOptions(ICollection<CommandLineOption> options)
      {
         // The caller's collection is copied and never modified, and null is treated as no
         // options.
         List<CommandLineOption> totalOptions =
            (options == null) ? new List<CommandLineOption>() : new List<CommandLineOption>(options);

         // The option can be given as rap or restoreApprovalRequests and takes no arguments.
         CommandLineOption optionRestoreApprovalRequests = new CommandLineOption(
            RestoreCommandBase.optionRestoreApprovalRequests,
            Strings.RestoreApprovalrequestsOptionDescription,
            new string[] { "rap", RestoreCommandBase.optionRestoreApprovalRequests },
            false,
            new CommandLineArgument[] { }
            );
         totalOptions.Add(optionRestoreApprovalRequests);


         return totalOptions;
      }
   }
}
