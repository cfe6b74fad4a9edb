/*
 * Base for the commands the wizard runs, where all input comes through write-only properties that
 * the wizard sets, not from the command line. It registers no keys, arguments or options, skips
 * file path validation, and takes the backup path and the wait callback straight from those
 * properties. Execute builds a context, runs the command and always deletes the context's
 * temporary directory. The administrator credential is null for the current-user choice and is
 * otherwise built from the supplied user name and password.
 */
using System.Net;
using Daldalio.Adaxes.Utils.CommandLine;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
   public abstract class BackupRestoreWizardCommandBase : BackupRestoreCommandBase, IWizardCommand
   {
      private string fileName;
      private string userName;
      private string password;
      private BackupRestoreCredentialsType credentialsType;
      private IWaitServiceReadyCallback waitServiceReadyCallback;

      /// <summary>
      /// Passing null for keys, arguments and options means the command has none of them.
      /// </summary>
      protected BackupRestoreWizardCommandBase() :
         base(null, null, null)
      {
      }

      protected override string Description
      {
         get { return string.Empty; }
      }

      public string FileName
      {
         set { fileName = value; }
      }

      public BackupRestoreCredentialsType CredentialsType
      {
         set { this.credentialsType = value; }
      }

      public string UserName
      {
         set { this.userName = value; }
      }

      public string Password
      {
         set { this.password = value; }
      }

      public IWaitServiceReadyCallback ServiceReadyCallback
      {
         set { waitServiceReadyCallback = value; }
      }

      /// <summary>
      /// No file check is made here, unlike the console restore command, which requires the file to
      /// exist.
      /// </summary>
      protected override void ValidateBackupFilePath(string path)
      {
         //do nothing
      }

      protected override string GetBackupFilePath()
      {
         return fileName;
      }

      protected override IWaitServiceReadyCallback GetWaitServiceReadyCallBack()
      {
         return waitServiceReadyCallback;
      }

      protected override void Execute()
      {
         // The context is created outside the try block, so if creation fails there is no
         // temporary directory to delete.
         BackupRestoreContext context = CreateContext();
         try
         {
            Execute(context);
         }
         finally
         {
            //remove temporary directory
            DeleteTmpDirectory(context);
         }
      }

      protected override NetworkCredential GetServiceAdminCredential(ServiceInfo serviceInfo)
      {
         // Returning null for the current-user choice means no explicit credential is passed;
         // userName and password are used only for the other types.
         if (credentialsType == BackupRestoreCredentialsType.Current)
         {
            return null;
         }

         return PrincipalCracker.ToNetworkCredential2(userName, password);
      }
   }
}
