/*
 * Moves a user's home directory to another UNC location and then points the user's homeDirectory
 * attribute at wherever the data ended up. Execute parses the destination, resolves the current
 * home directory and runs the nested MoveDirectoryOperation through the base class's
 * ExecuteIOOperation. The nested operation records a new path after each step that cannot be
 * undone: deleting a share, moving the folder, and sharing it again. Execute's finally block
 * writes the last recorded path to the directory even when a later step throws. A folder is moved
 * in one call where possible; otherwise its items are moved one at a time through one of the two
 * FileSystemObjectMover strategies.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

using Strings = Daldalio.Adaxes.Resources.Strings;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory
{
	/// <summary>
	/// Moves user's home directory to another network location.
	/// </summary>
	class MoveHomeDirectoryOperation : HomeDirectoryOperationBase
	{
		/// <summary>
		/// Checked by the validator in the constructor, but only parsed as a UNC path when Execute
		/// runs.
		/// </summary>
		private readonly string destinationDirectoryPath;
		/// <summary>
		/// Optional. It is used only when the current home directory is a share root, in which case
		/// the moved folder is shared again under this name.
		/// </summary>
		private readonly string shareName;

		public MoveHomeDirectoryOperation(AdsPath userPath, DirectoryConnectorOperationContext context, IOnPremiseObjectOperationCredentialProvider credentialProvider,
			string destinationDirectoryPath, string shareName) : base(userPath, context, credentialProvider)
		{
			HomeDirectoryArgumentValidator.CheckDestinationFolderPathArg(destinationDirectoryPath, "destinationDirectoryPath", false);
			this.destinationDirectoryPath = destinationDirectoryPath;
			this.shareName = shareName;
		}

		public override Object Execute()
		{
			UncPath destinationDirectoryUncPath;
			// A destination that is not a UNC path is rejected before anything on disk or in the
			// directory changes.
			if (!UncPath.TryParse(destinationDirectoryPath, out destinationDirectoryUncPath))
			{
				throw new IOException(AdsiStrings.ErrorDestinationDirPathNotUnc);
			}

			// Null means the user has no home directory set, and there is nothing to move.
			UncPath userCurrentHomeDirectoryAsUncPath = UserCurrentHomeDirectoryAsUncPath;
			if (userCurrentHomeDirectoryAsUncPath == null)
			{
				throw new DirectoryComException(Strings.ErrorCantMoveHomeDirectoryItNotSpecified, unchecked((int)0x8000500D));
			}

			MoveDirectoryOperation moveDirectoryOperation = new MoveDirectoryOperation(userCurrentHomeDirectoryAsUncPath, destinationDirectoryUncPath, shareName);
			try
			{
				ExecuteIOOperation(moveDirectoryOperation);
			}
			finally
			{
				// This runs even if the move failed partway. If the share was already deleted or
				// the folder already moved, the directory is still updated to a path that reaches
				// the data. If nothing irreversible happened, the attribute is left alone.
				if (!string.IsNullOrEmpty(moveDirectoryOperation.NewHomeDirectoryPath))
				{
					var wellKnowHomeDirectoryPropertyModificationArray = new PropertyModification[]
					{
						new PropertyModification(
							"homeDirectory",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
							ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
							new object[] { moveDirectoryOperation.NewHomeDirectoryPath })
					};
					DirectoryConnectorProvider.Instance.OnPremiseConnector.ModifyObject(UserPath, wellKnowHomeDirectoryPropertyModificationArray, Context);
				}
			}

			// The operation has no result value; its effects are the move and the attribute
			// update.
			return null;
		}

		class MoveDirectoryOperation : IOOperation
		{
			private readonly UncPath userCurrentHomeDirectoryAsUncPath;
			private readonly UncPath destinationDirectoryUncPath;
			private readonly string shareName;
			/// <summary>
			/// Empty until the first irreversible step; Execute reads it afterwards through
			/// NewHomeDirectoryPath.
			/// </summary>
			private string newHomeDirectoryPath;

			public MoveDirectoryOperation(UncPath userCurrentHomeDirectoryAsUncPath, UncPath destinationDirectoryUncPath, string shareName)
			{
				this.userCurrentHomeDirectoryAsUncPath = userCurrentHomeDirectoryAsUncPath;
				this.destinationDirectoryUncPath = destinationDirectoryUncPath;
				this.shareName = shareName;
			}

			public override bool CanExecuteUnderCurrentAccount()
			{
				return CanAccessShare(userCurrentHomeDirectoryAsUncPath);
			}

			public override void Execute(ExecuteIOOperationContext context)
			{
				// Both checks run before any share is deleted or any file is moved, so a bad
				// source or destination fails with nothing changed.
				ValidateUserCurrentHomeDirectoryAsUncPath();
				ValidateDestinationDirectoryUncPath();

				SHARE_INFO_WITH_SECURITY_DESCRIPTOR userCurrentHomeShareInfo;
				UncPath uncToMove;
				// A share root cannot be moved as a folder under its own share name. Its settings
				// are saved for resharing, and an equivalent path through another share is found.
				// Example: share john at D:\Homes\john on a server that also shares D:\Homes as
				// Homes gives \\srv\Homes\john. Only then is the share deleted.
				if (userCurrentHomeDirectoryAsUncPath.IsRoot)
				{
					try
					{
						userCurrentHomeShareInfo = NetworkShareUtils.GetShareInfo(userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName);
						uncToMove = NetworkShareUtils.BuildShareUncPathRelativeToAnotherShare(userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName);
						NetworkShareUtils.DeleteShare(userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName);
						// Once we have deleted the share
						// we should immediately refer to user's home directory in AD using UNC-path
						newHomeDirectoryPath = uncToMove.ToString();
					}
					catch (UnauthorizedAccessException e)
					{
						throw new DirectoryComException(
							context.BuildAccessDeniedMessage(
								AdsiStrings.ErrorAccessDeniedToManageShareTemplate,
								AdsiStrings.ErrorAccessDeniedToManageShareTwoUsersTemplate,
								userCurrentHomeDirectoryAsUncPath.ServerName),
							Win32ErrorCode.E_ACCESSDENIED,
							e);
					}
				}
				else
				{
				    uncToMove = userCurrentHomeDirectoryAsUncPath;
				    // Empty share info; it is never used on this branch, because resharing also
				    // requires IsRoot.
				    userCurrentHomeShareInfo = new SHARE_INFO_WITH_SECURITY_DESCRIPTOR();
				}

				// After this succeeds the destination holds the data, so the destination UNC path
				// becomes the path to record.
				MoveDirectory(uncToMove.ToString(), destinationDirectoryUncPath.ToString(), context);
				// Once we have moved the directory to the destination
				// we should immediately refer to user's home directory in AD using UNC-path
				newHomeDirectoryPath = destinationDirectoryUncPath.ToString();

				// A share name is ignored when the source was an ordinary folder rather than a
				// share root.
				if (!string.IsNullOrEmpty(shareName) && userCurrentHomeDirectoryAsUncPath.IsRoot)
				{
					ShareMovedDirectory(destinationDirectoryUncPath, shareName, userCurrentHomeShareInfo, context);
					// The new home directory becomes the share root itself,
					// \\destinationServer\shareName.
					newHomeDirectoryPath = new UncPath(destinationDirectoryUncPath.ServerName, shareName, null).ToString();
				}
			}

			public String NewHomeDirectoryPath
			{
				get
				{
					return newHomeDirectoryPath;
				}
			}

			private void ValidateUserCurrentHomeDirectoryAsUncPath()
			{
				// The source passes if it exists as a directory or if it is an existing share
				// root.
				DirectoryInfo userCurrentHomeDirectoryInfo = new DirectoryInfo(userCurrentHomeDirectoryAsUncPath.ToString());
				if (!(userCurrentHomeDirectoryInfo.Exists
					|| NetworkShareUtils.DoesUncPathPointToExistentShare(userCurrentHomeDirectoryAsUncPath)))
				{
					throw new DirectoryNotFoundException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorCantMoveHomeDirectoryDoesNotExistTemplate,
						userCurrentHomeDirectoryInfo.FullName));
				}
			}

			private void ValidateDestinationDirectoryUncPath()
			{
				// The destination must not exist yet, but its parent must, because the move
				// creates only the last folder.
				DirectoryInfo destinationHomeDirectoryInfo = new DirectoryInfo(destinationDirectoryUncPath.ToString());
				if (destinationHomeDirectoryInfo.Exists)
				{
					throw new IOException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorCantMoveHomeDirectoryDestinationDirectoryAlreadyExistsTemplate,
						destinationHomeDirectoryInfo.FullName));
				}

				if (destinationHomeDirectoryInfo.Parent != null && !destinationHomeDirectoryInfo.Parent.Exists)
				{
					throw new DirectoryNotFoundException(SHFileOperation.ConvertErrorToMessage(65539, false));
				}

				if (destinationHomeDirectoryInfo.Exists)
				{
					throw new IOException(SHFileOperation.ConvertErrorToMessage(128, false));
				}
			}

			private void MoveDirectory(string sourcePath, string destinationPath, ExecuteIOOperationContext context)
			{
				// Directory.Move is tried only when both paths have the same root (for UNC paths,
				// the same \\server\share). Any exception from it is swallowed, and the other
				// strategies below are tried.
				if (string.Equals(Path.GetPathRoot(sourcePath), Path.GetPathRoot(destinationPath), StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						System.IO.Directory.Move(sourcePath, destinationPath);
						return;
					}
					catch (Exception)
					{
						// Fall back to moving the directory another way.
					}
				}

				// Under impersonation, items are copied and deleted one by one with System.IO.
				// Otherwise a single SHFileOperation move is tried, and if it throws, the same
				// per-item loop runs using SHFileOperation for each item.
				if (context.Impersonated)
				{
					DirectoryInfo dirInfoSource = new DirectoryInfo(sourcePath);
					DirectoryInfo dirInfoDest = new DirectoryInfo(destinationPath);
					MoveDirectoryFileByFile(dirInfoSource, dirInfoDest, new FileSystemInfoMover());
				}
				else
				{
					try
					{
						SHFileOperation.MoveFile(sourcePath, destinationPath);
					}
					catch (Exception)
					{
						DirectoryInfo dirInfoSource = new DirectoryInfo(sourcePath);
						DirectoryInfo dirInfoDest = new DirectoryInfo(destinationPath);
						MoveDirectoryFileByFile(dirInfoSource, dirInfoDest, new SHFileOperationMover());
					}
				}
			}

			private void MoveDirectoryFileByFile(DirectoryInfo sourceDirectoryInfo, DirectoryInfo destinationDirectoryInfo, FileSystemObjectMover mover)
			{
				// Every item is listed and probed for read access before the destination is
				// created. An unreadable folder or file therefore aborts the whole move with
				// nothing moved.
				List<FileSystemInfo> fileSystemObjectPaths = new List<FileSystemInfo>();
				CollectFileSystemObjectsInDirectory(sourceDirectoryInfo, fileSystemObjectPaths);

				destinationDirectoryInfo.Create();

				// Loop through every file and folder, move
				List<string> filesNotMoved = new List<string>();
				for (int i = 0; i < fileSystemObjectPaths.Count; ++i)
				{
					try
					{
						FileSystemInfo fsinfo = fileSystemObjectPaths[i];
						// The destination path is built by swapping the source prefix for the
						// destination. Example: \\srv\Homes\john\docs\a.txt with destination
						// \\srv\Archive\john becomes \\srv\Archive\john\docs\a.txt.
						string destinationFSObjectPath = fsinfo.FullName.Replace(sourceDirectoryInfo.FullName, destinationDirectoryInfo.FullName);

						// This happens when the source folder is empty and was listed as itself;
						// the destination folder already exists from the Create call above.
						if (FilePathEqualityComparer.Instance.Equals(destinationDirectoryInfo.FullName, destinationFSObjectPath))
						{
							continue;
						}

						EnsureParentDirectoryCreated(destinationFSObjectPath);
						mover.Move(fsinfo, destinationFSObjectPath);
					}
					catch (System.IO.IOException)
					{
						// Only IOException is collected here. Any other exception, such as
						// UnauthorizedAccessException, leaves the method at once.
						filesNotMoved.Add(fileSystemObjectPaths[i].FullName);
					}
				}

				// Failed paths are joined with ", " for both the message and the log. The template
				// and log id depend on whether one item or several failed.
				if (filesNotMoved.Count > 0)
				{
					StringBuilder sb = new StringBuilder();

					for (int i = 0; i < filesNotMoved.Count; ++i)
					{
						if (i != 0)
						{
							sb.Append(", ");
						}

						sb.Append(filesNotMoved[i]);
					}

					string errorMessage;
					if (filesNotMoved.Count == 1)
					{
						errorMessage = string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorFailedToMoveFileTemplate, sb);
					}
					else
					{
						errorMessage = string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorFailedToMoveFollowingFilesTemplate, sb);
					}

					Logger.Log(filesNotMoved.Count == 1 ? 1110 : 1111, sb, (Utils.SystemLog.LogMessageOptions)null);
					// If every item failed, the move counts as failed. Partial failure only adds a
					// warning, and the method goes on to remove the source.
					if (fileSystemObjectPaths.Count == filesNotMoved.Count)
					{
						throw new IOException(errorMessage);
					}

					AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, errorMessage, null);
					LogEntries.Add(logEntry);
				}

				try
				{
					// Only empty folders are removed, so the source is deleted only if every item
					// moved. Leftover files make the deletion fail, which is reported as a warning
					// rather than an error.
					DeleteDirectoryRecursive(sourceDirectoryInfo);
				}
				catch (System.IO.IOException e)
				{
					string message = string.Format(
						CultureInfo.CurrentCulture,
						AdsiStrings.ErrorDeleteDirectoryTemplate,
						sourceDirectoryInfo.FullName, e.Message);
					//.Net doesn't specify results to be localized.
					message = FormattedMessageUtils.EnsureAccuracy(message);
					Logger.Log(1112, new object[] { sourceDirectoryInfo.FullName, e.Message }, new Utils.SystemLog.LogMessageOptions { Exception = e }, sender: null);
					AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(1, MessageType.Warning, message, null);
					LogEntries.Add(logEntry);
				}
			}

			/// <summary>
			/// Items are moved deepest first, so parent folders in the destination must be created
			/// on demand. CreateDirectory builds the whole missing chain.
			/// </summary>
			private static void EnsureParentDirectoryCreated(string path)
			{
				string parent = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(parent) && !System.IO.Directory.Exists(parent))
				{
					System.IO.Directory.CreateDirectory(parent);
				}
			}

			/// <summary>
			/// The list is built depth first: a subfolder's contents come before the folder's own
			/// files. A folder is added itself only when it is empty, so empty folders are still
			/// recreated. A reparse-point folder adds no entries, not even itself.
			/// </summary>
			private static void CollectFileSystemObjectsInDirectory(DirectoryInfo directoryInfo, List<FileSystemInfo> fileSystemObjectPaths)
			{
				if ((directoryInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
				{
					// Do not scan the inside of the reparse point.
					return;
				}

				DirectoryInfo[] dirInfos;
				try
				{
					dirInfos = directoryInfo.GetDirectories();
				}
				catch (UnauthorizedAccessException e)
				{
					throw new UnauthorizedAccessException(
						string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorAccessDeniedToFolderTemplate,
							directoryInfo.FullName),
						e);
				}
				foreach (DirectoryInfo diInfo in dirInfos)
				{
					CollectFileSystemObjectsInDirectory(diInfo, fileSystemObjectPaths);
				}


				FileInfo[] fileInfos;
				try
				{
					fileInfos = directoryInfo.GetFiles();
				}
				catch (UnauthorizedAccessException e)
				{
					throw new UnauthorizedAccessException(
						string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorAccessDeniedToFolderTemplate,
							directoryInfo.FullName),
						e);
				}
				foreach (FileInfo fileInfo in fileInfos)
				{
					// The file is opened for reading only to test access. Only
					// UnauthorizedAccessException is rewrapped; any other error from opening the
					// file leaves the collection unchanged and propagates to the caller.
					FileStream fileStream = null;
					try
					{
						// test access to the file
						fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
					}
					catch (UnauthorizedAccessException e)
					{
						throw new UnauthorizedAccessException(
							string.Format(CultureInfo.CurrentCulture,
								AdsiStrings.ErrorAccessDeniedToFileTemplate,
								fileInfo.FullName),
							e);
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

				if (dirInfos.Length == 0 && fileInfos.Length == 0)
				{
					fileSystemObjectPaths.Add(directoryInfo);
				}
			}

			/// <summary>
			/// Folders are deleted bottom-up with non-recursive Delete, so any file still present
			/// causes an IOException. A reparse point is deleted without entering it, which leaves
			/// its target's contents untouched.
			/// </summary>
			private static void DeleteDirectoryRecursive(DirectoryInfo directoryInfo)
			{
				if ((directoryInfo.Attributes & FileAttributes.ReparsePoint) == 0)
				{
					foreach (DirectoryInfo subdir in directoryInfo.GetDirectories())
					{
						DeleteDirectoryRecursive(subdir);
					}
				}
				
				directoryInfo.Delete(false);
			}

			/// <summary>
			/// The old share's SHARE_INFO_502 is reused with a new name and local path. The local
			/// path is the local path of the share that contains the moved folder, combined with
			/// the folder's path inside that share.
			/// </summary>
			private static void ShareMovedDirectory(UncPath movedDirectoryUncPath, string shareNameArg, SHARE_INFO_WITH_SECURITY_DESCRIPTOR prototypeShareInfo, ExecuteIOOperationContext context)
			{
				prototypeShareInfo.shareInfo.shi502_netname = shareNameArg;
				try
				{
					SHARE_INFO_WITH_SECURITY_DESCRIPTOR parentShareInfo = NetworkShareUtils.GetShareInfo(movedDirectoryUncPath.ServerName, movedDirectoryUncPath.ShareName);
					prototypeShareInfo.shareInfo.shi502_path = Path.Combine(parentShareInfo.shareInfo.shi502_path, movedDirectoryUncPath.Path);

					// GetShareInfo stored the security descriptor as bytes and cleared its
					// pointer. Here the bytes are copied to unmanaged memory for NetShareAdd. The
					// finally block puts back the earlier pointer value and frees the copy.
					IntPtr securityDescriptorBinaryFormPtr = IntPtr.Zero;
					IntPtr shareNativeSecurityDescriptor = IntPtr.Zero;
					try
					{
						if (prototypeShareInfo.securityDescriptorBinaryForm != null)
						{
							securityDescriptorBinaryFormPtr = Marshal.AllocHGlobal(prototypeShareInfo.securityDescriptorBinaryForm.Length);
							Marshal.Copy(prototypeShareInfo.securityDescriptorBinaryForm, 0, securityDescriptorBinaryFormPtr, prototypeShareInfo.securityDescriptorBinaryForm.Length);
							
							shareNativeSecurityDescriptor = prototypeShareInfo.shareInfo.shi502_security_descriptor;
							
							prototypeShareInfo.shareInfo.shi502_security_descriptor = securityDescriptorBinaryFormPtr;
						}
						
						NetworkShareUtils.CreateShare(movedDirectoryUncPath.ServerName, prototypeShareInfo.shareInfo);
					}
					finally
					{
						if (shareNativeSecurityDescriptor != IntPtr.Zero)
						{
							prototypeShareInfo.shareInfo.shi502_security_descriptor = shareNativeSecurityDescriptor;
						}
						
						if (securityDescriptorBinaryFormPtr != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(securityDescriptorBinaryFormPtr);
						}
					}
				}
				catch (UnauthorizedAccessException e)
				{
					throw new DirectoryComException(
						context.BuildAccessDeniedMessage(
							AdsiStrings.ErrorAccessDeniedToManageShareTemplate,
							AdsiStrings.ErrorAccessDeniedToManageShareTwoUsersTemplate,
							movedDirectoryUncPath.ServerName),
						Win32ErrorCode.E_ACCESSDENIED,
						e);
				}
			}
		}

		/// <summary>
		/// The per-item move strategy used by MoveDirectoryFileByFile. An implementation signals a
		/// failed item with IOException.
		/// </summary>
		abstract class FileSystemObjectMover
		{
			public abstract void Move(FileSystemInfo source, string destinationPath);
		}

		class SHFileOperationMover : FileSystemObjectMover
		{
			public override void Move(FileSystemInfo source, string destinationPath)
			{
				// Moves one file, or one empty folder, with the shell file operation.
				SHFileOperation.MoveFile(source.FullName, destinationPath);
			}
		}

		/// <summary>
		/// Moves an item by copying it and deleting the source. The only folders it receives are
		/// empty ones from the collected list, so creating them with the same attributes is enough.
		/// </summary>
		class FileSystemInfoMover : FileSystemObjectMover
		{
			public override void Move(FileSystemInfo source, string destinationPath)
			{
				DirectoryInfo sourceDirectory = source as DirectoryInfo;
				
				if (sourceDirectory != null)
				{
					DirectoryInfo destinationDirectory = new DirectoryInfo(destinationPath);
					destinationDirectory.Create();

					destinationDirectory.Attributes = sourceDirectory.Attributes;
				}
				else
				{
					// The source is a file.
					FileInfo fileInfo = (FileInfo)source;
					// CopyTo does not overwrite, so an existing destination file raises
					// IOException. The caller records that item as not moved.
					FileInfo fileInfoMoved = fileInfo.CopyTo(destinationPath);

					fileInfoMoved.Attributes = fileInfo.Attributes;

					// The source file must be without read only attribute to be deleted.
					if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						fileInfo.Attributes = fileInfo.Attributes & (~FileAttributes.ReadOnly);

					// The source is deleted only after the copy and its attributes are in place.
					fileInfo.Delete();
				}
			}
		}

	}
}
