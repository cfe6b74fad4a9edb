/*
 * Entry point for the backup and restore tool, which runs either a wizard window or one console
 * command. With no arguments it opens the wizard on the backup action and lets the user switch
 * actions. Otherwise the arguments go to a command-line processor that knows the backup, restore,
 * backupUI, restoreUI and help commands, and each parsed command is executed in turn. The two UI
 * commands and the no-argument path all pass through RunBackupRestoreWizard, which must obtain the
 * local service information before it releases the console and shows the form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ServiceProcess;
using Daldalio.Adaxes.BackupRestore.Interop;
using Daldalio.Adaxes.Utils.CommandLine;
using Daldalio.Adaxes.BackupRestore.Wizard;
using System.Globalization;
using Daldalio.Adaxes.BackupRestore.Resources;

namespace Daldalio.Adaxes.BackupRestore
{
   class Program
   {
      /// <summary>
      /// Enumerates the three possible modes; no member of it is referenced in this class.
      /// </summary>
      enum BackupRestoreMode
      {
         Backup,
         Restore,
         BackupRestore
      }

      /// <summary>
      /// Built once by InitCommandLineProcessor before any parsing; WriteUsageInformation also
      /// reads it to print the usage text.
      /// </summary>
      private static CommandLineProcessor commandLine;

      private static AssemblyName CurrentAssemblyName
      {
         get
         {
            return Assembly.GetExecutingAssembly().GetName();
         }
      }

      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [STAThread]
      static void Main(string[] args)
      {
         // Log messages are initialized first so that commands and the wizard can log from their
         // first step.
         LogMessagesBackupRestore.Initialize();

         InitCommandLineProcessor();

         // Running with no arguments opens the wizard on Backup with the action switch enabled,
         // whereas the backupUI and restoreUI commands lock it.
         if (args.Length == 0)
         {
            RunBackupRestoreWizard(BackupRestoreActionType.Backup, true);
            return;
         }

         try
         {
            ICollection<ICommandLineCommand> commands = commandLine.Parse(args);
            foreach (ICommandLineCommand command in commands)
            {
               command.Execute();
            }
         }
         catch (FormatException ex)
         {
            Console.WriteLine(ex.Message);
            Console.WriteLine();
            WriteUsageInformation();
         }
      }

      /// <summary>
      /// Overrides the current culture if it was specified in the environment variables.
      /// </summary>
      /// <remarks>
      /// This method takes effect in debug mode only.
      /// </remarks>
      [Conditional("DEBUG")]
      private static void ChangeCultureInDebug()
      {
         // Reads the user-level environment variable named below; if it is missing or blank the
         // current culture is left unchanged.
         try
         {
            IDictionary environmentVariables = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.User);
            const string variable = "ADAXES:DEBUG:CULTURE";

            if (!environmentVariables.Contains(variable))
            {
               return;
            }

            // Leading and trailing spaces, dashes and dots are trimmed, so a value such as "
            // de-DE. " becomes "de-DE" before the culture is created.
            string cultureString = ((string)(environmentVariables[variable] ?? "")).Trim(' ', '-', '.');
            if (String.IsNullOrEmpty(cultureString))
            {
               return;
            }

            CultureInfo culture = CultureInfo.CreateSpecificCulture(cultureString);
            Thread.CurrentThread.CurrentCulture = culture;
            // The UI culture gets its own clone so that the two thread culture properties do not
            // share one instance.
            Thread.CurrentThread.CurrentUICulture = (CultureInfo)culture.Clone();
         }
         catch (Exception ex)
         {
            // Any failure, such as an unknown culture name, is shown in a message box and the
            // current culture is kept.
            MessageBox.Show(
               ex.Source,
               ex.Message,
               MessageBoxButtons.OK,
               MessageBoxIcon.Error,
               MessageBoxDefaultButton.Button1,
               BackupRestoreWizard.CurrentCultureMessageBoxOptions);
         }
      }

      private static void InitCommandLineProcessor()
      {
         commandLine = new CommandLineProcessor();
         // Set to false so that a single invocation runs only one command.
         commandLine.CanBeSpecifiedManyCommands = false;
         commandLine.PossibleCommands.Add(new BackupCommand());
         commandLine.PossibleCommands.Add(new SimpleCommand(Strings.BackupUICommandDescription, new string[]{"backupUI"}, BackupUI));
         commandLine.PossibleCommands.Add(new RestoreCommand());
         commandLine.PossibleCommands.Add(new SimpleCommand(Strings.RestoreUICommandDescription, new string[]{"restoreUI"}, RestoreUI));
         // The help command can be given as help, h or ?, and it prints the same text shown after
         // a parse error.
         commandLine.PossibleCommands.Add(new SimpleCommand(Strings.ShowUsageInfoCommandDescription, new string[]{"help", "h", "?"}, WriteUsageInformation));
      }

      private static void RunBackupRestoreWizard(BackupRestoreActionType actionType, bool canChangeAction)
      {
         ServiceInfo currentServiceInfo;
         try
         {
            // The console callback is used while the service information is gathered, so any wait
            // messages appear on the console before it is released.
            using (ConsoleWaitServiceReadyCallback waitServiceReadyCallback = new ConsoleWaitServiceReadyCallback())
            {
               currentServiceInfo = ServiceInfo.CreateCurrentComputerServiceInfo(waitServiceReadyCallback);
            }
         }
         catch (BackupRestoreException ex)
         {
            // If the service information cannot be obtained, the error is shown and the wizard is
            // never opened.
            MessageBox.Show(ex.Message, Strings.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, BackupRestoreWizard.CurrentCultureMessageBoxOptions);
            return;
         }
         // The console is released and the process window hidden only after the service
         // information is ready, leaving just the wizard visible.
         UnsafeNativeMethods.FreeConsole();
         UnsafeNativeMethods.ShowWindow(Process.GetCurrentProcess().MainWindowHandle, UnsafeNativeMethods.SW_HIDE);
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);
         using (BackupRestoreWizard wizard = new BackupRestoreWizard(currentServiceInfo))
         {
            wizard.CanChangeAction = canChangeAction;
            wizard.ActionType = actionType;
            Application.Run(wizard);
         }
      }

      private static void WriteUsageInformation()
      {
         // The usage text is titled with the executing assembly's name plus ".exe".
         Console.WriteLine(commandLine.BuildUsageString(CurrentAssemblyName.Name + ".exe"));
      }

      private static void BackupUI()
      {
         RunBackupRestoreWizard(BackupRestoreActionType.Backup, false);
      }

      private static void RestoreUI()
      {
         RunBackupRestoreWizard(BackupRestoreActionType.Restore, false);
      }
   }
}
