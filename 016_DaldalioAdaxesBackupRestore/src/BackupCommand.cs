/*
 * Console command selected by the key "b" or "backup". It backs up the configuration using only
 * the arguments and options that its base classes add.
 */
namespace Daldalio.Adaxes.BackupRestore
{
	using System.Collections.Generic;

	using Daldalio.Adaxes.Utils.CommandLine;

	#region BackupCommand

	public class BackupCommand : BackupCommandBase
	{
		#region Constructors.

		public BackupCommand() : base(CreateKeys(),
			MergePossibleArguments(null), null)
		{
		}

		#endregion

		#region Protected Properties.

		protected override string Description
		{
			get { return Resources.Strings.BackupCommandDescription; }
		}

		protected override void ValidateBackupFilePath(string path)
		{
			// The target file need not exist yet. Only its base directory is checked, through the
			// inherited helper.
			EnsureBaseDirectoryExist(path);
		}
		#endregion

		#region Private Methods.

		private static ICollection<string> CreateKeys()
		{
			return new string[] { "b", "backup" };
		}

		#endregion
	}

	#endregion BackupCommand
}
