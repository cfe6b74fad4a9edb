/*
 * Deletes a user's home directory folder and then clears the user's homeDirectory and homeDrive
 * attributes. The folder work runs as a DeleteDirectoryOperation through the base
 * ExecuteIOOperation, which impersonates only when the share cannot be reached as the current
 * account. Before deleting, it takes ownership, grants full control and clears read-only flags
 * across the tree. The delete condition then decides whether a non-empty folder is removed or
 * kept.
 */
namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
	using System;
	using System.IO;

	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;


	internal class AdmUserDeleteHomeDirectoryOperation : AdmUserHomeDirectoryOperation
	{
		private ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition;

		public AdmUserDeleteHomeDirectoryOperation( AdmUser user,
			ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition, IAdmObjectOperationCredentialProvider credentialProvider )
			: base( user, credentialProvider )
		{
			this.homeDirectoryDeleteCondition = homeDirectoryDeleteCondition;
		}

		public override object Execute()
		{
			UncPath userHomeDirectoryAsUncPath;
			try
			{
				// A missing home directory, or one that is not a UNC path, ends the operation
				// quietly and leaves the attributes untouched.
				userHomeDirectoryAsUncPath = UserCurrentHomeDirectoryAsUncPath;

				if( userHomeDirectoryAsUncPath == null )
					return null;
			}
			catch( InvalidOperationException )
			{
				return null;
			}

			DeleteDirectoryOperation operation = new DeleteDirectoryOperation( userHomeDirectoryAsUncPath.ToString(), homeDirectoryDeleteCondition );
			ExecuteIOOperation( operation );

			// Reached only when the IO operation returned without throwing; both attributes are
			// cleared and then committed in a single SetInfoEx call.
			User.PutEx( ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "homeDirectory", null );
			User.PutEx( ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "homeDrive", null );
			User.SetInfoEx(new string[] { "homeDirectory", "homeDrive" } );

			return null;
		}

		private class DeleteDirectoryOperation : IOOperation
		{
			private string homeDirectoryPath;
			private ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition;

			public DeleteDirectoryOperation( string homeDirectoryPath, ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition )
			{
				this.homeDirectoryPath = homeDirectoryPath;
				this.homeDirectoryDeleteCondition = homeDirectoryDeleteCondition;
			}

			public override bool CanExecuteUnderCurrentAccount()
			{
				return CanAccessShare( homeDirectoryPath );
			}

			public override void Execute( ExecuteIOOperationContext context )
			{
				DirectoryInfo directoryInfo = new DirectoryInfo( homeDirectoryPath );

				if( !directoryInfo.Exists )
					return;

				string directoryFullName;
				UncPath directoryPathAsUncPath;

				// When the path resolves to an existing share, the folder used from here on is
				// rebuilt from the server and share names alone.
				if( UncPath.TryParse( directoryInfo.FullName, out directoryPathAsUncPath ) &&
					NetworkShareUtils.DoesUncPathPointToExistentShare( directoryPathAsUncPath ) )
				{
					// to make it accessible under the "under current account" mode
					directoryFullName =
						NetworkShareUtils.BuildShareUncPathRelativeToAnotherShare( directoryPathAsUncPath.ServerName, directoryPathAsUncPath.ShareName ).ToString();
				}
				else
				{
					directoryFullName = directoryInfo.FullName;
				}

				// IFEMPTY deletes only an empty folder and NONE deletes the folder with its
				// contents; any other value throws before any permissions are changed.
				bool recursive = homeDirectoryDeleteCondition switch
				{
					ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM.ADM_USERHOMEDIRECTORYDELETECONDITION_IFEMPTY => false,
					ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM.ADM_USERHOMEDIRECTORYDELETECONDITION_NONE => true,
					_ => throw new NotSupportedException(),
				};

				DirectoryInfo homeDirectoryInfo = new DirectoryInfo( directoryFullName );

				// Ownership and rights are fixed first so that the listing and deletion below are
				// not refused; read-only flags are cleared because they would make Delete fail.
				EnsureAdministratorsHavePermissions( homeDirectoryInfo, context );
				ResetReadOnlyAttributes( homeDirectoryInfo );

				// For example, a folder holding one file gives Length 1, so IFEMPTY leaves it in
				// place without error while NONE deletes it recursively.
				bool isEmpty = homeDirectoryInfo.GetFileSystemInfos().Length == 0;

				if( recursive )
				{
					if( isEmpty )
						homeDirectoryInfo.Delete( false );
					else
						homeDirectoryInfo.Delete( true );
				}
				else // do not delete recursive
				{
					if( isEmpty )
						homeDirectoryInfo.Delete( false );
				}
			}

			private static void ResetReadOnlyAttributes( DirectoryInfo directory )
			{
				// Reparse points are left alone, together with everything beneath them.
				if( ( directory.Attributes & FileAttributes.ReparsePoint ) == FileAttributes.ReparsePoint )
				{
					// reparse point (could be an NTFS mount point), ignore
					return;
				}

				if( ( directory.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
					directory.Attributes = directory.Attributes ^ FileAttributes.ReadOnly;

				foreach( FileInfo file in directory.GetFiles() )
				{
					if( ( file.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
						file.Attributes = file.Attributes ^ FileAttributes.ReadOnly;
				}

				foreach( DirectoryInfo subdirectory in directory.GetDirectories() )
				{
					ResetReadOnlyAttributes( subdirectory );
				}
			}
		}
	}
}
