/*
 * Archives a user's current home directory into a new zip file. Execute resolves the home folder
 * path and hands a nested I/O operation to the base class's ExecuteIOOperation. That nested
 * operation runs three steps in a fixed order: it checks that the source exists, prepares the
 * destination, then streams every file and subfolder into one ZipOutputStream. Files or folders
 * that cannot be read are logged as warnings and skipped. They do not abort the archive.
 */
using System;
using System.IO;
using System.Globalization;
using ICSharpCode.SharpZipLib.Zip;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory
{
	// Operation for the archive home directory action.
	internal class ArchiveHomeDirectoryOperation : HomeDirectoryOperationBase
	{
		#region Fields

		/// <summary>
		/// Full path of the zip file to create; archiving fails if a file already exists there.
		/// </summary>
		private readonly string archiveFilePath;
		/// <summary>
		/// Passed unchanged to ZipOutputStream.SetLevel.
		/// </summary>
		private readonly int compressionLevel;

		#endregion // Fields

		#region Constructors

		public ArchiveHomeDirectoryOperation(
			AdsPath userPath,
			DirectoryConnectorOperationContext context,
			IOnPremiseObjectOperationCredentialProvider credentialProvider,
			string archiveFilePath,
			int compressionLevel)
			: base(userPath, context, credentialProvider)
		{
			this.archiveFilePath = archiveFilePath;
			this.compressionLevel = compressionLevel;
		}

		#endregion // Constructors

		#region Methods

		public override object Execute()
		{
			// Without a home directory set on the user there is nothing to archive, so the
			// operation fails before any file system access.
			UncPath directoryPath = this.UserCurrentHomeDirectoryAsUncPath;
			if (directoryPath == null)
			{
				throw new DirectoryComException(
					AdsiStrings.ErrorCantArchiveHomeDirectoryItNotSpecified,
					-2147463155);
			}

			var archiveAction = new ArchiveDirectoryOperation(archiveFilePath, directoryPath, compressionLevel);
			// The archive work runs through the base class's I/O execution path rather than being
			// called directly here.
			ExecuteIOOperation(archiveAction);

			// The action produces no result value.
			return null;
		}

		#endregion // Methods

		#region Nested types

		// Archiving a directory to a zip file.
		private class ArchiveDirectoryOperation : IOOperation
		{
			#region Fields

			private readonly string archiveFilePath;
			private readonly UncPath directoryPath;
			private readonly int compressionLevel;

			/// <summary>
			/// One factory is reused for every entry of this archive, both directory and file
			/// entries.
			/// </summary>
			private readonly ZipEntryFactory zipEntryFactory = new ZipEntryFactory();

			#endregion // Fields

			#region Constructors

			public ArchiveDirectoryOperation(
				string archiveFilePath,
				UncPath directoryPath,
				int compressionLevel)
			{
				this.archiveFilePath = archiveFilePath;
				this.directoryPath = directoryPath;
				this.compressionLevel = compressionLevel;
			}

			#endregion // Constructors

			#region Methods

			public override bool CanExecuteUnderCurrentAccount()
			{
				// The operation reports whether the share holding the home directory can be
				// reached under the current account.
				return CanAccessShare(this.directoryPath);
			}

			public override void Execute(ExecuteIOOperationContext context)
			{
				// The order matters: the source is validated and the destination prepared before
				// File.Create opens the archive. A missing source or an existing archive therefore
				// fails without leaving an empty zip behind.
				ValidateDirectoryPath();
				PrepareDestinationPlace();
				ArchiveDirectory();
			}

			// Checks that the specified path exists.
			private void ValidateDirectoryPath()
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath.ToString());

				// A share root may exist even when DirectoryInfo.Exists reports false, so the
				// share check is the fallback that still counts it as present.
				bool archivedDirectoryExistsEvenWithoutTryingToEnumerateChildItems =
					directoryInfo.Exists || NetworkShareUtils.DoesUncPathPointToExistentShare(directoryPath);

				if (!archivedDirectoryExistsEvenWithoutTryingToEnumerateChildItems)
				{
					throw new DirectoryNotFoundException(
						string.Format(
							CultureInfo.CurrentCulture, AdsiStrings.ErrorCantArchiveHomeDirectoryDoesNotExistTemplate, directoryInfo.FullName));
				}
			}

			// Ensures that the place for the destination (destination directory and
			// destination archive file) is ready.
			// Destination directory is created if needed.
			private void PrepareDestinationPlace()
			{
				FileInfo archiveFileInfo = new FileInfo(archiveFilePath);

				// An existing archive is never overwritten; this also stops File.Create from
				// truncating it later.
				if (archiveFileInfo.Exists)
				{
					throw new IOException(
						string.Format(
							CultureInfo.CurrentCulture,
							AdsiStrings.ErrorCantArchiveHomeDirectoryDestinationFileAlreadyExistsTemplate,
							archiveFilePath));
				}

				DirectoryInfo destDirInfo = archiveFileInfo.Directory;
				if (destDirInfo != null)
				{
					bool archivesDirExistsEvenWithoutTryingToEnumerateChildItems;
					// For a UNC destination whose path names an existing share, the folder is
					// taken as present without calling Exists.
					if (UncPath.TryParse(destDirInfo.FullName, out UncPath uncPathDestDir)
						&& NetworkShareUtils.DoesUncPathPointToExistentShare(uncPathDestDir))
					{
						// No exception will be thrown even in the case user has no permissions
						// to enumerate content of the directory.
						archivesDirExistsEvenWithoutTryingToEnumerateChildItems = true;
					}
					else
					{
						archivesDirExistsEvenWithoutTryingToEnumerateChildItems = destDirInfo.Exists;
					}

					if (!archivesDirExistsEvenWithoutTryingToEnumerateChildItems)
					{
						try
						{
							// Creation failures of any kind are rethrown as
							// DirectoryNotFoundException with the original message included.
							destDirInfo.Create();
						}
						catch (Exception exc)
						{
							throw new DirectoryNotFoundException(
								FormattedMessageUtils.EnsureAccuracy(
									string.Format(
										CultureInfo.CurrentCulture,
										AdsiStrings.ErrorCantArchibeHomeDirectoryDestDirNotExistTemplate,
										destDirInfo.FullName,
										exc.Message)));
						}
					}
				}
			}

			private void ArchiveDirectory()
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath.ToString());

				using (FileStream archiveFileStream = File.Create(archiveFilePath))
				using (ZipOutputStream zipStream = new ZipOutputStream(archiveFileStream))
				{
					// The level must be set before the first entry is written so that it applies
					// to every entry.
					zipStream.SetLevel(compressionLevel);

					ArchiveDirectory(directoryInfo, zipStream);

					// Finish writes the zip central directory; the using blocks then close both
					// streams.
					zipStream.Finish();
				}
			}

			/// <summary>
			/// Recursively adds the files and then the subfolders of one folder. Any exception
			/// inside a folder is logged as a warning and ends that folder's remaining items, while
			/// the caller goes on with its siblings.
			/// </summary>
			private void ArchiveDirectory(DirectoryInfo directoryInfo, ZipOutputStream zipStream)
			{
				try
				{
					foreach (FileInfo fileInfo in directoryInfo.GetFiles())
					{
						CompressFile(fileInfo, zipStream);
					}

					foreach (DirectoryInfo subDirInfo in directoryInfo.GetDirectories())
					{
						// Folders carrying the ReparsePoint attribute, such as junctions and
						// symbolic links, are neither added nor descended into.
						if ((subDirInfo.Attributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
						{
							// Add entry for directory to zip.
							zipStream.PutNextEntry(zipEntryFactory.MakeDirectoryEntry(MakePathRelative(subDirInfo.FullName), true));

							ArchiveDirectory(subDirInfo, zipStream);
						}
					}
				}
				catch (Exception exc)
				{
					string message = string.Format(
						CultureInfo.CurrentCulture,
						AdsiStrings.WarnFailedArchiveFolderTemplate,
						directoryInfo.FullName,
						exc.Message);

					message = FormattedMessageUtils.EnsureAccuracy(message);

					LogEntries.Add(new AdmExecutionLogEntry(
						1, MessageType.Warning, message, null));
				}
			}

			private void CompressFile(FileInfo fileInfo, ZipOutputStream zipStream)
			{
				// Each file is copied in 4096-byte chunks, so memory use does not grow with file
				// size.
				byte[] buffer = new byte[4096];

				try
				{
					using (FileStream fileStream = fileInfo.OpenRead())
					{
						ZipEntry entry = zipEntryFactory.MakeFileEntry(MakePathRelative(fileInfo.FullName), false);

						entry.Size = fileInfo.Length;
						// The entry timestamp is the time of archiving, not the file's last write
						// time.
						entry.DateTime = DateTime.Now;
						zipStream.PutNextEntry(entry);

						int readCount;
						do
						{
							// The loop ends after a read returns 0; that last Write call passes a
							// zero count.
							readCount = fileStream.Read(buffer, 0, buffer.Length);
							zipStream.Write(buffer, 0, readCount);
						} while (readCount > 0);
					}
				}
				catch (Exception exc)
				{
					string message = string.Format(
						CultureInfo.CurrentCulture,
						AdsiStrings.WarnFailedArchiveFileTemplate,
						fileInfo.FullName,
						exc.Message);
					message = FormattedMessageUtils.EnsureAccuracy(message);

					LogEntries.Add(new AdmExecutionLogEntry(
						1, MessageType.Warning, message, null));
				}
			}

			private string MakePathRelative(string path)
			{
				return path.Substring(directoryPath.ToString().Length).TrimStart('/', '\\');
			}

			#endregion // Methods
		} // ArchiveDirectoryOperation
		#endregion // Nested types
	}
}
