/*
 * Removes the network share behind a user's home directory. If a share was found, it rewrites the
 * user's homeDirectory to a path built from that share's server and share names. The share work
 * runs as a DeleteShareOperation through the base ExecuteIOOperation. Execute then reads the
 * operation's NewHomeDirectoryValue to decide whether to update the attribute.
 */
namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
	using Daldalio.Adaxes.Resources;

	using System;

	using Daldalio.Adaxes.Interop.Adsi.Cache;


	internal class AdmUserDeleteHomeDirectoryShareOperation : AdmUserHomeDirectoryOperation
	{
		public AdmUserDeleteHomeDirectoryShareOperation( AdmUser user, IAdmObjectOperationCredentialProvider credentialProvider )
			: base( user, credentialProvider )
		{
		}

		public override object Execute()
		{
			UncPath userHomeDirectoryAsUncPath;
			try
			{
				// A home directory that is unset or not a UNC path means there is no share to
				// delete.
				userHomeDirectoryAsUncPath = UserCurrentHomeDirectoryAsUncPath;

				if( userHomeDirectoryAsUncPath == null )
					return null;
			}
			catch( InvalidOperationException )
			{
				return null;
			}

			DeleteShareOperation operation = new DeleteShareOperation( userHomeDirectoryAsUncPath );
			ExecuteIOOperation( operation );

			// Null when the share did not exist, and the attribute is then left unchanged.
			if( operation.NewHomeDirectoryValue == null )
				return null;

			User.Put( "homeDirectory", operation.NewHomeDirectoryValue.ToString() );
			User.SetInfoEx( new string[] { "homeDirectory" } );

			return null;
		}

		private class DeleteShareOperation : IOOperation
		{
			private UncPath userCurrentHomeDirectoryAsUncPath;
			private UncPath newHomeDirectoryValue;

			public DeleteShareOperation( UncPath userCurrentHomeDirectoryAsUncPath )
			{
				this.userCurrentHomeDirectoryAsUncPath = userCurrentHomeDirectoryAsUncPath;
			}

			public override bool CanExecuteUnderCurrentAccount()
			{
				return CanAccessShare( userCurrentHomeDirectoryAsUncPath );
			}

			public override void Execute( ExecuteIOOperationContext context )
			{
				// Reset on every run so that a value from an earlier call cannot leak into this
				// result.
				newHomeDirectoryValue = null;

				try
				{
					if( !NetworkShareUtils.DoesUncPathPointToExistentShare( userCurrentHomeDirectoryAsUncPath ) )
						return;

					// make it relative to local server name to avoid any problem with finding shares under current account (necessary case - COMPUTERNAME1 and COMPUTERNAME2)
					newHomeDirectoryValue =
						NetworkShareUtils.BuildShareUncPathRelativeToAnotherShare( userCurrentHomeDirectoryAsUncPath.ServerName,
						userCurrentHomeDirectoryAsUncPath.ShareName );

					NetworkShareUtils.DeleteShare( userCurrentHomeDirectoryAsUncPath.ServerName, userCurrentHomeDirectoryAsUncPath.ShareName );
				}
				catch( UnauthorizedAccessException exc )
				{
					// Access denied becomes a DirectoryComException; its message names only the
					// computer when there is no impersonation credential, and otherwise the
					// computer and the credential's user.
					throw new DirectoryComException(
						context.BuildAccessDeniedMessage( AdsiStrings.ErrorAccessDenidToDeleteShareTemplate,
						AdsiStrings.ErrorAccessDenidToDeleteShareTwoUsersTemplate, userCurrentHomeDirectoryAsUncPath.ServerName ),
						unchecked( ( int )0x80070005 ), exc );
				}
			}

			public UncPath NewHomeDirectoryValue
			{
				get
				{
					return newHomeDirectoryValue;
				}
			}
		}
	}
}
