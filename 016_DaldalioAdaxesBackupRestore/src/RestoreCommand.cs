/*
 * Console restore command, invoked with the keys r or restore, that fails early when the backup
 * file does not exist.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.BackupRestore.Processors;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.CommandLine;
using System.IO;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BackupRestore.Interop;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.BackupRestore.Resources;

namespace Daldalio.Adaxes.BackupRestore
{
   public class RestoreCommand : RestoreCommandBase
   {
      public RestoreCommand() :
         base(CreateKeys(),
              MergePossibleArguments(null),
              null)
      {
      }
      
      protected override string Description
      {
         get { return Strings.RestoreCommandDescription; }
      }

      protected override void ValidateBackupFilePath(string path)
      {
         // The path is checked before anything is restored, and a missing file raises a
         // BackupRestoreException whose message names the path.
         if (!File.Exists(path))
         {
            throw new BackupRestoreException(ExceptionHelper.FormatMessage(Strings.FileNotFoundTemplate, path));
         }
      }
      
      private static ICollection<string> CreateKeys()
      {
         return new string[] { "r", "restore" };
      }
   }
}
