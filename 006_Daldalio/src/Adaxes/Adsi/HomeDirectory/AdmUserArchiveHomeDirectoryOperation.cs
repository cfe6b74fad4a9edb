/*
 * Packs a user's current home directory into a new zip file at a given path. Execute reads the
 * home directory from the user object, then hands an ArchiveDirectoryOperation to the base
 * ExecuteIOOperation, which runs it either directly or under impersonation. The nested operation
 * first checks the source and refuses to overwrite an existing archive. It then makes sure the
 * destination folder exists and walks the tree, writing one zip entry per file and subfolder. A
 * failure on a single file or folder is logged as a warning and skipped, and the archive carries
 * on.
 */
namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Utils;

	using System;
	using System.Globalization;
	using System.IO;


	using ICSharpCode.SharpZipLib.Zip;

	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;

	internal class AdmUserArchiveHomeDirectoryOperation : AdmUserHomeDirectoryOperation
	{
		private string archiveFilePath;
		private int compressionLevel;

		public AdmUserArchiveHomeDirectoryOperation( AdmUser user, IAdmObjectOperationCredentialProvider credentialProvider, string archiveFilePath, int compressionLevel )
			: base( user, credentialProvider )
		{
			this.archiveFilePath = archiveFilePath;
			this.compressionLevel = compressionLevel;
		}

		public override object Execute()
		{
			UncPath userCurrentHomeDirectoryAsUncPath = UserCurrentHomeDirectoryAsUncPath;

			// An unset or empty home directory attribute yields null here, leaving nothing to
			// archive; a value that is not a UNC path throws InvalidOperationException from the
			// property, and that exception is not caught here.
			if( userCurrentHomeDirectoryAsUncPath == null )
				throw new DirectoryComException( AdsiStrings.ErrorCantArchiveHomeDirectoryItNotSpecified, unchecked( ( int )0x8000500D ) );

			ArchiveDirectoryOperation operation = new ArchiveDirectoryOperation( archiveFilePath, userCurrentHomeDirectoryAsUncPath, compressionLevel );
			ExecuteIOOperation( operation );

			return null;
		}

		private class ArchiveDirectoryOperation : IOOperation
		{
			/// <summary>
			/// Builds the zip entries for files and folders and is shared by every entry of one
			/// archive.
			/// </summary>
			private readonly ZipEntryFactory zipEntryFactory = new ZipEntryFactory();
			private string archiveFilePath;
			private UncPath directoryPath;
			private int compressionLevel;

			public ArchiveDirectoryOperation( string archiveFilePath, UncPath directoryPath, int compressionLevel )
			{
				this.archiveFilePath = archiveFilePath;
				this.directoryPath = directoryPath;
				this.compressionLevel = compressionLevel;
			}

			/// <summary>
			/// Returning false makes ExecuteIOOperation impersonate the user's credential before
			/// calling Execute.
			/// </summary>
			public override bool CanExecuteUnderCurrentAccount()
			{
				return CanAccessShare( directoryPath );
			}

			public override void Execute( ExecuteIOOperationContext context )
			{
				ValidateDirectoryPath();
				PrepareDestinationPlace();

				ArchiveDirectory();
			}

			private void ValidateDirectoryPath()
			{
				DirectoryInfo directoryInfo = new DirectoryInfo( directoryPath.ToString() );

				// Either check is enough: a path that DirectoryInfo reports as missing still
				// passes if it names an existing share.
				if( !directoryInfo.Exists && !NetworkShareUtils.DoesUncPathPointToExistentShare( directoryPath ) )
					throw new DirectoryNotFoundException(
						string.Format( CultureInfo.CurrentCulture, AdsiStrings.ErrorCantArchiveHomeDirectoryDoesNotExistTemplate, directoryInfo.FullName ) );
			}

			private void PrepareDestinationPlace()
			{
				FileInfo archiveFileInfo = new FileInfo( archiveFilePath );

				// An existing file is never overwritten; the operation fails before any archive
				// data is written.
				if( archiveFileInfo.Exists )
					throw new IOException(
						string.Format( CultureInfo.CurrentCulture, AdsiStrings.ErrorCantArchiveHomeDirectoryDestinationFileAlreadyExistsTemplate, archiveFilePath ) );

				DirectoryInfo archiveDirectoryInfo = archiveFileInfo.Directory;

				if( archiveDirectoryInfo != null )
				{
					UncPath archivePathAsUncPath;

					// The destination folder counts as present if it parses as UNC and points to
					// an existing share, or failing that if DirectoryInfo says it exists; it is
					// created only when both checks fail.
					bool destinationPathExistsAndAccessible = UncPath.TryParse( archiveDirectoryInfo.FullName, out archivePathAsUncPath ) &&
						NetworkShareUtils.DoesUncPathPointToExistentShare( archivePathAsUncPath );

					if( !destinationPathExistsAndAccessible )
						destinationPathExistsAndAccessible = archiveDirectoryInfo.Exists;

					if( !destinationPathExistsAndAccessible )
					{
						try
						{
							archiveDirectoryInfo.Create( );
						}
						catch( Exception exc )
						{
							// A creation failure is reported as a missing destination folder and
							// carries the original error message.
							throw new DirectoryNotFoundException( FormattedMessageUtils.EnsureAccuracy( string.Format( CultureInfo.CurrentCulture,
								AdsiStrings.ErrorCantArchibeHomeDirectoryDestDirNotExistTemplate, archiveDirectoryInfo.FullName, exc.Message ) ) );
						}
					}
				}
			}

			private void ArchiveDirectory()
			{
				DirectoryInfo directoryInfo = new DirectoryInfo( directoryPath.ToString() );

				// File.Create runs only after PrepareDestinationPlace has confirmed that no file
				// exists here; disposing the zip stream also closes the file stream.
				using( var archiveStream = File.Create( archiveFilePath ) )
				using( var zipStream = new ZipOutputStream( archiveStream ) )
				{
					zipStream.SetLevel( compressionLevel );
					ArchiveDirectory( directoryInfo, zipStream );

					// Finish writes the zip central directory, without which the file is not a
					// readable archive.
					zipStream.Finish();
				}
			}

			private void ArchiveDirectory( DirectoryInfo directoryInfo, ZipOutputStream zipStream )
			{
				try
				{
					// A folder's files are added before its subfolders, so entries come out
					// depth-first, folder by folder.
					foreach( FileInfo fileInfo in directoryInfo.GetFiles() )
					{
						CompressFile( fileInfo, zipStream );
					}

					foreach( DirectoryInfo subDirectory in directoryInfo.GetDirectories() )
					{
						// Reparse points such as junctions or mount points get no entry and are
						// not entered, so a link cannot pull another tree, or the same one again,
						// into the archive.
						if( ( subDirectory.Attributes & FileAttributes.ReparsePoint ) != FileAttributes.ReparsePoint )
						{
							// there will be a directory entry in the archive (it is acceptable)
							zipStream.PutNextEntry( zipEntryFactory.MakeDirectoryEntry( MakePathRelative( subDirectory.FullName ), true ) );

							ArchiveDirectory( subDirectory, zipStream );
						}
					}
				}
				catch( Exception exc )
				{
					// A failure while listing this folder or adding a subfolder entry stops only
					// the rest of this folder; it becomes a warning and the caller goes on with
					// the next sibling.
					string message =
						string.Format( CultureInfo.CurrentCulture, AdsiStrings.WarnFailedArchiveFolderTemplate, directoryInfo.FullName, exc.Message );
					message = FormattedMessageUtils.EnsureAccuracy( message );

					LogEntries.Add( new AdmExecutionLogEntry( 1, MessageType.Warning, message, null ) );
				}
			}

			private void CompressFile( FileInfo fileInfo, ZipOutputStream zipStream )
			{
				try
				{
					using( var fileStream = fileInfo.OpenRead() )
					{
						// The file is opened before PutNextEntry, so an unreadable file throws
						// before any entry is started for it.
						var entry = zipEntryFactory.MakeFileEntry( MakePathRelative( fileInfo.FullName ), false );
						entry.Size = fileInfo.Length;
						// Entries carry the time of archiving, not the file's own modification
						// time.
						entry.DateTime = DateTime.Now;

						zipStream.PutNextEntry( entry );

						byte[] buffer = new byte[ 0x1000 ];
						int numberOfReadBytes;

						// Copies in 4096-byte chunks until Read returns 0; that final pass writes
						// zero bytes.
						do
						{
							numberOfReadBytes = fileStream.Read( buffer, 0, buffer.Length );

							zipStream.Write( buffer, 0, numberOfReadBytes );
						}
						while( numberOfReadBytes > 0 );
					}
				}
				catch( Exception exc )
				{
					string message =
						string.Format( CultureInfo.CurrentCulture, AdsiStrings.WarnFailedArchiveFileTemplate, fileInfo.FullName, exc.Message );
					message = FormattedMessageUtils.EnsureAccuracy( message );

					LogEntries.Add( new AdmExecutionLogEntry( 1, MessageType.Warning, message, null ) );
				}
			}

			private string MakePathRelative( string path )
			{
				return path.Substring( directoryPath.ToString().Length ).TrimStart( '/', '\\' );
			}
		}
	}
}
