/*
 * Supplies the file-system steps used while a web interface folder is replaced during a restore.
 * These steps take the folder offline with App_Offline.htm, create GUID-named temporary folders,
 * unpack zips, move or copy folder contents and turn access-rule inheritance back on.
 * WriteAppOffline, SafeDelete, SafeGuiCopyFile and SafeCopyFolderContents catch their own
 * exceptions. TryMoveConfigFolder throws when the old folder can't be cleared, after putting its
 * saved contents back.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager
{
	using Directory = System.IO.Directory;

	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
	internal static class FileOperations
	{
		private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
		private const string appOfflineFileName = "App_Offline.htm";

		#region WriteAppOffline

		/// <summary>
		/// ASP.NET stops serving an application while App_Offline.htm sits in its root, and the
		/// file's content is just the current time. Any write failure, such as a missing folder, is
		/// ignored, so the folder may stay online.
		/// </summary>
		internal static void WriteAppOffline(string destinationFolderPath)
		{
			try
			{
				string appOfflineFilePath = Path.Combine(destinationFolderPath, appOfflineFileName);
				File.WriteAllText(appOfflineFilePath, DateTime.Now.ToString(ic));
			}
			catch
			{
			}
		}

		#endregion

		#region SafeDeleteAppOffline

		internal static void SafeDeleteAppOffline(string destinationFolderPath)
		{
			string appOfflineFilePath = Path.Combine(destinationFolderPath, appOfflineFileName);
			SafeDelete(appOfflineFilePath);
		}

		#endregion

		#region SafeDelete

		/// <summary>
		/// Accepts either a folder path, which is removed recursively, or a file path. All errors
		/// are swallowed, so the path can still exist after the call; callers that need it gone, as
		/// TryMoveConfigFolder does, must check again.
		/// </summary>
		internal static void SafeDelete(string path)
		{
			if (Directory.Exists(path))
			{
				try
				{
					Directory.Delete(path, true);
					return;
				}
				catch
				{
					// fallback to delete as file
				}
			}

			if (File.Exists(path))
			{
				try
				{
					File.Delete(path);
				}
				catch
				{
				}
			}
		}

		#endregion

		#region CreateLocalTempDirectory

		[DebuggerStepThrough]
		internal static string CreateLocalTempDirectory(string rootFolder, string prefix, bool create)
		{
			// The name is the prefix followed by 32 hex digits, for example "hidden-temp-" plus a
			// new GUID without dashes. When create is false only the path is returned and nothing
			// is made on disk.
			string tmpDirPath = Path.Combine(rootFolder, prefix + Guid.NewGuid().ToString("N", ic));
			if (create)
			{
				DirectoryInfo dirInfo = Directory.CreateDirectory(tmpDirPath);
				return dirInfo.FullName;
			}

			return tmpDirPath;
		}

		#endregion

		#region SafeGuiCopyFile

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		internal static void SafeGuiCopyFile(string sourceFilePath, string destFilePath)
		{
			try
			{
				File.Copy(sourceFilePath, destFilePath, true);
			}
			catch (Exception ex)
			{
				ConfiguratorLogger.Log(MessageType.Warning, ex);
			}
		}

		#endregion

		#region CreateTmpDirectory

		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower")]
		[SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.LastIndexOf(System.String,System.StringComparison)")]
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Implementation costs")]
		[DebuggerStepThrough]
		internal static string CreateTmpDirectory()
		{
			// The folder is named by a new GUID under the current user's temp path and is created
			// at once; callers later pass the returned full path to SafeDelete.
			string tmpDirPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(
				string.Empty, CultureInfo.InvariantCulture));

			DirectoryInfo dirInfo = Directory.CreateDirectory(tmpDirPath);

			return dirInfo.FullName;
		}

		#endregion

		public static void Dearchive(string zipPath, string dstFolderPath)
		{
			ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			fastZip.ExtractZip(zipPath, dstFolderPath, null);
		}

		#region TryMoveConfigFolder

		internal static void TryMoveConfigFolder(string configType, string dstFolderPath,
			string saveOrigFolderPath, string hiddenTempFolderPath)
		{
			try
			{
				// The first choice is to move the whole folder to saveOrigFolderPath in one shell
				// operation; everything below runs only if that move throws.
				Utils.Interop.SHFileOperation.MoveFile(dstFolderPath, saveOrigFolderPath);
			}
			catch
			{
				Directory.CreateDirectory(saveOrigFolderPath);

				bool success = false;
				try
				{
					Utils.Interop.SHFileOperation.CopyFile(dstFolderPath + "\\*.*", saveOrigFolderPath);
				}
				catch
				{
					// The flag is set only when the copy throws, so the destination is deleted
					// only after its contents were copied into the save folder without error.
					success = true; // this is fallback
				}

				if (!success)
				{
					SafeDelete(dstFolderPath);
				}

				if (Directory.Exists(dstFolderPath))
				{
					// Each file that still couldn't be deleted is registered with MoveFileEx, to
					// be moved at the next reboot under a fresh GUID name into
					// hiddenTempFolderPath.
					string[] paths = Directory.GetFiles(dstFolderPath, "*.*", SearchOption.AllDirectories);
					foreach (var path in paths)
					{
						string newPath = Path.Combine(hiddenTempFolderPath, Guid.NewGuid().ToString("N", ic));
						SafeNativeMethods.MoveFileEx(path, newPath, SafeNativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
					}

					SafeDelete(dstFolderPath);

					if (Directory.Exists(dstFolderPath))
					{
						paths = Directory.GetFiles(dstFolderPath, "*.*", SearchOption.AllDirectories);
						// If files still remain, the saved copy is laid back over the folder and
						// the offline marker is removed so the old site keeps serving. The thread
						// cultures are then reset to GlobalFlags.CurrentCulture, and the caller
						// gets an exception that names configType.
						if (paths.Length > 0)
						{
							SafeCopyFolderContents(saveOrigFolderPath, dstFolderPath);

							SafeDeleteAppOffline(dstFolderPath);
							Thread currThread = Thread.CurrentThread;
							currThread.CurrentCulture = (CultureInfo)GlobalFlags.CurrentCulture.Clone();
							currThread.CurrentUICulture = (CultureInfo)GlobalFlags.CurrentCulture.Clone();
							throw new InvalidOperationException(string.Format(ic, Strings.CannotClearPreviousVersionOfWebInterfaceTextTemplate, configType));
						}
					}
				}
			}
		}

		#endregion

		#region RestoreInheritedAcl

		/// <summary>
		/// Turns off access-rule protection so the folder again inherits permissions from its
		/// parent. With the first argument false the second is ignored, and the change takes effect
		/// only when SetAccessControl writes it back.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "Its ok")]
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Implementation costs")]
		internal static void RestoreInheritedAcl(string destinationFolderPath)
		{
			DirectoryInfo rootDirInfo = new DirectoryInfo(destinationFolderPath);

			DirectorySecurity dirSecurity = rootDirInfo.GetAccessControl();

			//http://support.microsoft.com/kb/307014
			dirSecurity.SetAccessRuleProtection(false, false);
			rootDirInfo.SetAccessControl(dirSecurity);
		}

		#endregion

		#region SafeMove

		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower")]
		[SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.LastIndexOf(System.String,System.StringComparison)")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		internal static void SafeMove(string srcFolderPath, string dstFolderPath)
		{
			if (string.IsNullOrEmpty(srcFolderPath))
				return;

			if (string.IsNullOrEmpty(dstFolderPath))
				return;

			// to fight the guiPath != path problem
			srcFolderPath = srcFolderPath.TrimEnd(Path.DirectorySeparatorChar);
			dstFolderPath = dstFolderPath.TrimEnd(Path.DirectorySeparatorChar);

			Directory.CreateDirectory(srcFolderPath);
			// an allways exist for copy
			Directory.CreateDirectory(dstFolderPath);

			if (!Path.IsPathRooted(srcFolderPath))
			{
				return;
			}

			if (!Path.IsPathRooted(dstFolderPath))
			{
				return;
			}

			try
			{
				// hack for network shares:
				if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetPathRoot(srcFolderPath), Path.GetPathRoot(dstFolderPath)))
				{
					Utils.Interop.SHFileOperation.MoveFile(srcFolderPath + "\\*.*", dstFolderPath + "\\*.*");
				}
				else
				{
					SafeCopyFolderContents(srcFolderPath, dstFolderPath);
					SafeDelete(srcFolderPath);
				}
			}
			catch
			{
				// fallback to copy-delete:
				SafeCopyFolderContents(srcFolderPath, dstFolderPath);
				SafeDelete(srcFolderPath);
			}
		}

		#endregion

		#region SafeCopyFolderContents

		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower")]
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
		[SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.LastIndexOf(System.String,System.StringComparison)")]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		internal static void SafeCopyFolderContents(string srcFolderPath, string dstFolderPath)
		{
			if (string.IsNullOrEmpty(srcFolderPath))
				return;

			if (string.IsNullOrEmpty(dstFolderPath))
				return;

			// to fight the guiPath != path problem
			srcFolderPath = srcFolderPath.TrimEnd(Path.DirectorySeparatorChar);
			dstFolderPath = dstFolderPath.TrimEnd(Path.DirectorySeparatorChar);

			if (!Directory.Exists(srcFolderPath))
				return;

			try
			{
				Directory.CreateDirectory(dstFolderPath);

				string[] paths = Directory.GetDirectories(srcFolderPath, "*", SearchOption.AllDirectories);
				foreach (string path in paths)
				{
					// we don't need to replace "\" to "/" since paths are relative
					string newPath = path.Replace(srcFolderPath, dstFolderPath);
					// create folders
					if (!Directory.Exists(newPath))
					{
						try
						{
							Directory.CreateDirectory(newPath);
						}
						catch
						{
						}
					}
				}
				paths = Directory.GetFiles(srcFolderPath, "*.*", SearchOption.AllDirectories);
				foreach (string path in paths)
				{
					// we don't need to replace "\" to "/" since paths are relative
					string newPath = path.Replace(srcFolderPath, dstFolderPath);
					try
					{
						File.Copy(path, newPath, true);
					}
					catch
					{
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
