/*
 * Moves a user's home directory to a new UNC location and points the user's `homeDirectory`
 * attribute at wherever the data ends up. `Execute` checks that the destination is a UNC path and
 * that the user has a current home directory. It hands a `MoveDirectoryOperation` to the base
 * class's `ExecuteIOOperation`, then writes back the path that operation recorded. If the current
 * home directory is the root of a share, the operation reads and deletes that share and moves the
 * underlying folder. When a new share name is given, it then recreates a share on the destination,
 * using the old share's settings as a template. The data is moved by a rename when source and
 * destination share a root; otherwise it is moved item by item, either by copy-and-delete or by
 * the shell file operation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
	internal class AdmUserMoveHomeDirectoryOperation : AdmUserHomeDirectoryOperation
	{
		/// <summary>
		/// Error code passed with the exception raised when the user has no home directory to move.
		/// </summary>
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
		private const int E_ACCESSDENIED = unchecked((int)0x80070005);
		private string destinationDirectoryPath;
		/// <summary>
		/// Optional; when null or empty, no share is created on the destination and the home
		/// directory becomes the destination folder path itself.
		/// </summary>
		private string shareName;
		public AdmUserMoveHomeDirectoryOperation(AdmUser user, string destinationDirectoryPath, string shareName, 
			IAdmObjectOperationCredentialProvider credentialProvider)
			: base(user, credentialProvider)
		{
			HomeDirectoryArgumentValidator.CheckDestinationFolderPathArg(destinationDirectoryPath, "destinationDirectoryPath", false);
			this.destinationDirectoryPath = destinationDirectoryPath;
			this.shareName = shareName;
		}
		public override object Execute()
		{
			UncPath destinationDirectoryUncPath;
			// A destination that does not parse as UNC is rejected before any share or file is
			// touched.
			if (!UncPath.TryParse(destinationDirectoryPath, out destinationDirectoryUncPath))
			{
				throw new IOException(AdsiStrings.ErrorDestinationDirPathNotUnc);
			}
			// Null here means the user object has no usable home directory value.
			UncPath userCurrentHomeDirectoryAsUncPath = this.UserCurrentHomeDirectoryAsUncPath;
			if (userCurrentHomeDirectoryAsUncPath == null)
			{
				throw new DirectoryComException(Strings.ErrorCantMoveHomeDirectoryItNotSpecified, E_ADS_PROPERTY_NOT_FOUND);
			}
			MoveDirectoryOperation moveDirectoryOperation =
				new MoveDirectoryOperation(userCurrentHomeDirectoryAsUncPath, destinationDirectoryUncPath, shareName);
			try
			{
				ExecuteIOOperation(moveDirectoryOperation);
			}
			finally
			{
				// Runs even when the move throws part way. Once the old share has been deleted or
				// the folder moved, `homeDirectory` is set to the last location the operation
				// recorded, so it does not keep naming a share or folder that is gone.
				if (!String.IsNullOrEmpty(moveDirectoryOperation.NewHomeDirectoryPath))
				{
					this.User.Put("homeDirectory", moveDirectoryOperation.NewHomeDirectoryPath);
					this.User.SetInfoEx(new string[] { "homeDirectory" });
				}
			}
			return null;
		}
		/// <summary>
		/// Carries out the share removal, the move and the optional re-share, updating
		/// `newHomeDirectoryPath` after each step that changes where the data lives.
		/// </summary>
		private class MoveDirectoryOperation : AdmUserHomeDirectoryOperation.IOOperation
		{
			private UncPath userCurrentHomeDirectoryAsUncPath;
			private UncPath destinationDirectoryUncPath;
			private string shareName;
			/// <summary>
			/// Stays null until a step changes the data's location; each later step overwrites it.
			/// </summary>
			private string newHomeDirectoryPath;
			public MoveDirectoryOperation(UncPath userCurrentHomeDirectoryAsUncPath, 
				UncPath destinationDirectoryUncPath, string shareName)
			{
				this.userCurrentHomeDirectoryAsUncPath = userCurrentHomeDirectoryAsUncPath;
				this.destinationDirectoryUncPath = destinationDirectoryUncPath;
				this.shareName = shareName;
			}
			public override bool CanExecuteUnderCurrentAccount()
			{
				// Access is judged against the source location, the share that is read and deleted
				// first.
				return AdmUserHomeDirectoryOperation.IOOperation.CanAccessShare(userCurrentHomeDirectoryAsUncPath);
			}
			public override void Execute(AdmUserHomeDirectoryOperation.ExecuteIOOperationContext context)
			{
				// Both validations run before anything is changed, so a bad source or destination
				// fails without side effects.
				ValidateUserCurrentHomeDirectoryAsUncPath();
				ValidateDestinationDirectoryUncPath();
				UncPath userCurrentHomeDirectoryShareUncPath;
				Interop.SHARE_INFO_WITH_SECURITY_DESCRIPTOR previousShareAssociatedWithUserCurrentHomeDirectory;
				// When the home directory is a share root, the share must go before its folder can
				// be moved. Its info, including the security descriptor, is kept as the template
				// for the new share.
				if (userCurrentHomeDirectoryAsUncPath.IsRoot)
				{
					try
					{
						previousShareAssociatedWithUserCurrentHomeDirectory = NetworkShareUtils.GetShareInfo(
							userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName);
						userCurrentHomeDirectoryShareUncPath = NetworkShareUtils.BuildShareUncPathRelativeToAnotherShare(
							userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName);

						NetworkShareUtils.DeleteShare(userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName);
						// Set right after deletion, so if the move then fails, `Execute` still
						// points the user at a reachable folder path instead of the deleted share.
						newHomeDirectoryPath = userCurrentHomeDirectoryShareUncPath.ToString();
					}
					catch (UnauthorizedAccessException e)
					{
						// Access denial while reading or deleting the share surfaces as a
						// directory COM error with `E_ACCESSDENIED`; the message text is built by
						// the context.
						throw new DirectoryComException(
							context.BuildAccessDeniedMessage(
								AdsiStrings.ErrorAccessDeniedToManageShareTemplate,
								AdsiStrings.ErrorAccessDeniedToManageShareTwoUsersTemplate,
								userCurrentHomeDirectoryAsUncPath.ServerName), E_ACCESSDENIED, e);
					}
				}
				else
				{
					userCurrentHomeDirectoryShareUncPath = userCurrentHomeDirectoryAsUncPath;
					// No share is replaced in this branch; this empty info is never used, because
					// `ShareMovedDirectory` only runs when the source was a share root.
					previousShareAssociatedWithUserCurrentHomeDirectory = new Interop.SHARE_INFO_WITH_SECURITY_DESCRIPTOR();
				}

				MoveDirectory(userCurrentHomeDirectoryShareUncPath.ToString(), destinationDirectoryUncPath.ToString(), context);
				newHomeDirectoryPath = destinationDirectoryUncPath.ToString();
				if (!String.IsNullOrEmpty(shareName) && userCurrentHomeDirectoryAsUncPath.IsRoot)
				{
					ShareMovedDirectory(
						destinationDirectoryUncPath, shareName,
						previousShareAssociatedWithUserCurrentHomeDirectory, context);
					newHomeDirectoryPath = new UncPath(destinationDirectoryUncPath.ServerName, shareName, null).ToString();
				}
			}
			public string NewHomeDirectoryPath
			{
				get { return newHomeDirectoryPath; }
			}
			private void ValidateUserCurrentHomeDirectoryAsUncPath()
			{
				// The source passes if it exists as a directory or if the path names an existing
				// share.
				DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(userCurrentHomeDirectoryAsUncPath.ToString());
				if (!sourceDirectoryInfo.Exists
					&& !NetworkShareUtils.DoesUncPathPointToExistentShare(userCurrentHomeDirectoryAsUncPath))
				{
					throw new DirectoryNotFoundException(
						String.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorCantMoveHomeDirectoryDoesNotExistTemplate,
							sourceDirectoryInfo.FullName));
				}
			}
			/// <summary>
			/// The destination must not exist yet and its parent must; errors reuse the shell
			/// file-operation messages for those codes.
			/// </summary>
			private void ValidateDestinationDirectoryUncPath()
			{
				DirectoryInfo destDirectoryInfo = new DirectoryInfo(destinationDirectoryUncPath.ToString());
				if (destDirectoryInfo.Exists)
				{
					throw new IOException(
						String.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorCantMoveHomeDirectoryDestinationDirectoryAlreadyExistsTemplate,
							destDirectoryInfo.FullName));
				}
				if (destDirectoryInfo.Parent != null && !destDirectoryInfo.Parent.Exists)
				{
					throw new DirectoryNotFoundException(SHFileOperation.ConvertErrorToMessage(0x10003, false));
				}
				if (destDirectoryInfo.Exists)
				{
					throw new IOException(SHFileOperation.ConvertErrorToMessage(0x80, false));
				}
			}
			private void MoveDirectory(string sourcePath, string destinationPath, AdmUserHomeDirectoryOperation.ExecuteIOOperationContext context)
			{
				// For UNC paths the root is `\\server\share`, so a plain rename is tried only
				// within one share. Any failure is swallowed and the code falls through to
				// copying.
				if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetPathRoot(sourcePath), Path.GetPathRoot(destinationPath)))
				{
					try
					{
						System.IO.Directory.Move(sourcePath, destinationPath);
						return;
					}
					catch (Exception) { }
				}
				// Under impersonation the move is done with managed copy-and-delete. Otherwise the
				// shell moves the whole tree, and if that throws, it is retried item by item with
				// the shell mover.
				if (context.Impersonated)
				{
					DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(sourcePath);
					DirectoryInfo destinationDirectoryInfo = new DirectoryInfo(destinationPath);
					MoveDirectoryFileByFile(sourceDirectoryInfo, destinationDirectoryInfo, new FileSystemInfoMover());
				}
				else
				{
					try
					{
						SHFileOperation.MoveFile(sourcePath, destinationPath);
					}
					catch (Exception)
					{
						DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(sourcePath);
						DirectoryInfo destinationDirectoryInfo = new DirectoryInfo(destinationPath);
						MoveDirectoryFileByFile(sourceDirectoryInfo, destinationDirectoryInfo, new SHFileOperationMover());
					}
				}
			}
			/// <summary>
			/// Collects every file and empty folder first, so access problems surface before
			/// anything moves. Per-item `IOException`s are collected rather than stopping the loop;
			/// other exceptions propagate. A total failure throws, a partial one becomes a warning
			/// log entry, and the source tree is removed afterwards.
			/// </summary>
			private void MoveDirectoryFileByFile(DirectoryInfo sourceDirectoryInfo, DirectoryInfo destinationDirectoryInfo, FileSystemObjectMover mover)
			{
				List<FileSystemInfo> fileSystemObjectPaths = new List<FileSystemInfo>();
				CollectFileSystemObjectsInDirectory(sourceDirectoryInfo, fileSystemObjectPaths);

				// Also covers a completely empty source, whose only collected item is the source
				// folder itself.
				destinationDirectoryInfo.Create(); // Ensure directory exists at least when there are no files in source

				// Put files onto the target
				List<string> filesFailedMoving = new List<string>();
				for (int index = 0; index < fileSystemObjectPaths.Count; ++index)
				{
					try
					{
						FileSystemInfo fileSystemInfo = fileSystemObjectPaths[index];
						// Maps each item by swapping the source prefix for the destination prefix,
						// e.g. `\\a\s\h\f.txt` under source `\\a\s\h` and destination `\\b\t\h`
						// becomes `\\b\t\h\f.txt`.
						string destinationItemPath = fileSystemInfo.FullName.Replace(sourceDirectoryInfo.FullName, destinationDirectoryInfo.FullName);
						// Only an empty source root maps onto the destination root, which already
						// exists from the `Create` call above.
						if (FilePathEqualityComparer.Instance.Equals(destinationDirectoryInfo.FullName, destinationItemPath))
						{
							continue;
						}
						EnsureParentDirectoryCreated(destinationItemPath);
						mover.Move(fileSystemInfo, destinationItemPath);
					}
					catch (IOException)
					{
						filesFailedMoving.Add(fileSystemObjectPaths[index].FullName);
					}
				}

				// Log
				if (filesFailedMoving.Count > 0)
				{
					StringBuilder filesFailedMovingSb = new StringBuilder();
					for (int indexFileFailedMoving = 0; indexFileFailedMoving < filesFailedMoving.Count; ++indexFileFailedMoving)
					{
						if (indexFileFailedMoving != 0)
						{
							filesFailedMovingSb.Append(", ");
						}
						filesFailedMovingSb.Append(filesFailedMoving[indexFileFailedMoving]);
					}
					string logMessage;
					if (filesFailedMoving.Count == 1)
					{
						logMessage = String.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorFailedToMoveFileTemplate, filesFailedMovingSb);
					}
					else
					{
						logMessage = String.Format(CultureInfo.CurrentCulture,AdsiStrings.ErrorFailedToMoveFollowingFilesTemplate, filesFailedMovingSb);
					}
					Logger.Log(MessageType.Error, logMessage);
					// When every item failed, nothing usable reached the destination, so the move
					// is aborted. An empty list never reaches here, because the failure count is
					// then zero.
					if (fileSystemObjectPaths.Count == filesFailedMoving.Count)
					{
						throw new IOException(logMessage);
					}
					AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, 
						MessageType.Warning, logMessage, null);
					LogEntries.Add(logEntry);
				}
				try
				{
					// Source folders that still hold files that failed to move make this deletion
					// throw. That is logged as a warning and does not fail the move.
					DeleteDirectoryRecursive(sourceDirectoryInfo);
				}
				catch (IOException e)
				{
					string logMessage = String.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorDeleteDirectoryTemplate, sourceDirectoryInfo.FullName, e.Message);
					logMessage = FormattedMessageUtils.EnsureAccuracy(logMessage);
					Logger.Log(MessageType.Error, logMessage);
					AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, 
						MessageType.Warning, logMessage, null);
					LogEntries.Add(logEntry);
				}
			}
			private static void EnsureParentDirectoryCreated(string path)
			{
				string parentDirectoryPath = Path.GetDirectoryName(path);
				if (!String.IsNullOrEmpty(parentDirectoryPath) && !System.IO.Directory.Exists(parentDirectoryPath))
				{
					System.IO.Directory.CreateDirectory(parentDirectoryPath);
				}
			}
			/// <summary>
			/// Lets the per-item loop use either managed copying or the shell operation without
			/// changing its logic.
			/// </summary>
			private abstract class FileSystemObjectMover
			{
				public abstract void Move(FileSystemInfo source, string destinationPath);
			}
			private class SHFileOperationMover : FileSystemObjectMover
			{
				public override void Move(FileSystemInfo source, string destinationPath)
				{
					SHFileOperation.MoveFile(source.FullName, destinationPath);
				}
			}
			private class FileSystemInfoMover : FileSystemObjectMover
			{
				/// <summary>
				/// Only empty folders reach the directory branch, so creating them and copying
				/// attributes is enough. `CopyTo` does not overwrite, so an existing target throws
				/// an `IOException`, which counts as a failed item. Read-only is cleared on the
				/// source because `Delete` fails on read-only files.
				/// </summary>
				public override void Move(FileSystemInfo source, string targetPath)
				{
					if (source is DirectoryInfo)
					{
						DirectoryInfo sourceDirectoryInfo = (DirectoryInfo)source;
						DirectoryInfo targetDirectoryInfo = new DirectoryInfo(targetPath);
						targetDirectoryInfo.Create();
						targetDirectoryInfo.Attributes = sourceDirectoryInfo.Attributes;
					}
					else
					{
						FileInfo sourceFileInfo = (FileInfo)source;
						FileInfo targetFileInfo = sourceFileInfo.CopyTo(targetPath);
						targetFileInfo.Attributes = sourceFileInfo.Attributes;
						if ((sourceFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						{
							sourceFileInfo.Attributes = sourceFileInfo.Attributes & ~FileAttributes.ReadOnly;
						}
						sourceFileInfo.Delete();
					}
				}
			}
			/// <summary>
			/// Walks depth first, subfolders before files, and never descends into or lists reparse
			/// points. Each file is opened for reading so that an access problem aborts with a
			/// message naming that file, before any data moves. Empty folders are added so they are
			/// recreated at the destination.
			/// </summary>
			private static void CollectFileSystemObjectsInDirectory(DirectoryInfo directoryInfo, List<FileSystemInfo> fileSystemObjectPaths)
			{
				if ((directoryInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
				{
					return;
				}

				DirectoryInfo[] subDirectoryInfoCollection;
				try
				{
					subDirectoryInfoCollection = directoryInfo.GetDirectories();
				}
				catch (UnauthorizedAccessException e)
				{
					throw new UnauthorizedAccessException(
						String.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorAccessDeniedToFolderTemplate,
							directoryInfo.FullName),
						e);
				}

				foreach (DirectoryInfo item in subDirectoryInfoCollection)
				{
					CollectFileSystemObjectsInDirectory(item, fileSystemObjectPaths);
				}

				FileInfo[] filesInfoCollection;
				try
				{
					filesInfoCollection = directoryInfo.GetFiles();
				}
				catch (UnauthorizedAccessException e)
				{
					throw new UnauthorizedAccessException(
						String.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorAccessDeniedToFolderTemplate,
							directoryInfo.FullName),
						e);
				}

				foreach (FileInfo fileInfo in filesInfoCollection)
				{
					/* Check that file can be opened */

					FileStream fileStream = null;
					try
					{
						fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
					}
					catch (UnauthorizedAccessException e)
					{
						throw new UnauthorizedAccessException(String.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorAccessDeniedToFileTemplate,
							fileInfo.FullName), e);
					}
					finally
					{
						if (fileStream != null)
						{
							fileStream.Close();
						}
					}

					fileSystemObjectPaths.Add(fileInfo);
				}
				if (subDirectoryInfoCollection.Length == 0 && filesInfoCollection.Length == 0)
				{
					fileSystemObjectPaths.Add(directoryInfo);
				}
			}
			private static void DeleteDirectoryRecursive(DirectoryInfo directoryInfo)
			{
				// Reparse points are deleted without descending, so content behind them is left
				// alone. Children are removed first because `Delete(false)` fails on a non-empty
				// folder.
				if ((directoryInfo.Attributes & FileAttributes.ReparsePoint) == 0)
				{
					foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
					{
						DeleteDirectoryRecursive(subDirectoryInfo);
					}
				}
				directoryInfo.Delete(false);
			}
			/// <summary>
			/// Builds the new share from the old share's info with a new name and path. The stored
			/// descriptor bytes are copied into unmanaged memory only for the `CreateShare` call,
			/// then the earlier pointer is put back and the memory freed.
			/// </summary>
			private static void ShareMovedDirectory(UncPath movedDirectoryUncPath, string shareNameArg,
				Interop.SHARE_INFO_WITH_SECURITY_DESCRIPTOR prototypeShareInfo, AdmUserHomeDirectoryOperation.ExecuteIOOperationContext context)
			{
				prototypeShareInfo.shareInfo.shi502_netname = shareNameArg;
				try
				{
					var shareAssociatedWithMovedDirectoryParentDirectory
						= NetworkShareUtils.GetShareInfo(movedDirectoryUncPath.ServerName, movedDirectoryUncPath.ShareName);
					prototypeShareInfo.shareInfo.shi502_path = Path.Combine(
						shareAssociatedWithMovedDirectoryParentDirectory.shareInfo.shi502_path, movedDirectoryUncPath.Path);

					IntPtr anotherSecurityDescriptorBinaryFormInMemory = IntPtr.Zero;
					IntPtr previousShareInfoSecurityDescriptor = IntPtr.Zero;
					try
					{
						// Without stored descriptor bytes, the template's existing pointer is
						// passed unchanged.
						if (prototypeShareInfo.securityDescriptorBinaryForm != null)
						{
							// Alloc memory
							anotherSecurityDescriptorBinaryFormInMemory 
								= Marshal.AllocHGlobal(prototypeShareInfo.securityDescriptorBinaryForm.Length);
							// Copy from binary form of security descriptor to the memory
							Marshal.Copy(prototypeShareInfo.securityDescriptorBinaryForm, 0, 
								anotherSecurityDescriptorBinaryFormInMemory, prototypeShareInfo.securityDescriptorBinaryForm.Length);

							// Set new value and keep previous one in order to set it back (in the finally block)
							previousShareInfoSecurityDescriptor = prototypeShareInfo.shareInfo.shi502_security_descriptor;
							prototypeShareInfo.shareInfo.shi502_security_descriptor = anotherSecurityDescriptorBinaryFormInMemory;
						}
						NetworkShareUtils.CreateShare(movedDirectoryUncPath.ServerName, prototypeShareInfo.shareInfo);
					}
					finally
					{
						if (previousShareInfoSecurityDescriptor != IntPtr.Zero)
						{
							prototypeShareInfo.shareInfo.shi502_security_descriptor = previousShareInfoSecurityDescriptor;
						}
						if (anotherSecurityDescriptorBinaryFormInMemory != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(anotherSecurityDescriptorBinaryFormInMemory);
						}
					}
				}
				catch (UnauthorizedAccessException e)
				{
					throw new DirectoryComException(
							context.BuildAccessDeniedMessage(
								AdsiStrings.ErrorAccessDeniedToManageShareTemplate,
								AdsiStrings.ErrorAccessDeniedToManageShareTwoUsersTemplate,
								movedDirectoryUncPath.ServerName), E_ACCESSDENIED, e);
				}
			}
		}
	}
}
