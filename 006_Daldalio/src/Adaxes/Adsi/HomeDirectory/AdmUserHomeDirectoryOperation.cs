/*
 * Supplies the shared machinery for home-directory operations on a user: reading the current home
 * directory as a UNC path, building folder ACLs, and running file-system work as an IOOperation.
 * ExecuteIOOperation asks the operation whether its share is reachable as the current account and,
 * if not, impersonates the credential the provider returns for the user. An
 * ExecuteIOOperationContext holds that credential and the impersonation scope, resolves account
 * SIDs through a process-wide cache, and ends impersonation when disposed. Log entries gathered by
 * the IOOperation are copied to the outer operation whether it succeeds or not.
 */
namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Security.AccessControl;
	using System.Security.Principal;

	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Utils;

	internal abstract class AdmUserHomeDirectoryOperation : AdmUserExtraOperation
	{
		protected AdmUserHomeDirectoryOperation( AdmUser user, IAdmObjectOperationCredentialProvider credentialProvider )
			: base( user, credentialProvider )
		{
		}

		protected UncPath UserCurrentHomeDirectoryAsUncPath
		{
			get
			{
				string homeDirectoryPath;
				try
				{
					homeDirectoryPath = User.HomeDirectory;
				}
				catch( COMException comException )
				{
					// Only this one COM error code is treated as an unset attribute; any other COM
					// failure propagates.
					if( comException.ErrorCode != unchecked((int)0x8000500D) )
						throw;

					homeDirectoryPath = null;
				}

				if( string.IsNullOrEmpty( homeDirectoryPath ) )
					return null;

				UncPath homeDirectoryAsUncPath;
				// A value that is not a UNC path is an error rather than an absent directory;
				// callers that treat it as nothing to do catch InvalidOperationException.
				if( !UncPath.TryParse( homeDirectoryPath, out homeDirectoryAsUncPath ) )
					throw new InvalidOperationException( Strings.ErrorHomeDirectoryPathHasInvalidFormat );

				return homeDirectoryAsUncPath;
			}
		}

		public abstract override object Execute();

		protected static DirectorySecurity CreateDirectorySecurity( bool grantPermissionsToAdministrators,
			ADM_USERACCESSPERMISSION_ENUM everyoneAccessPermissions, ADM_USERACCESSPERMISSION_ENUM userAccessPermissions,
			SecurityIdentifier userSid, SecurityIdentifier creatorSid, bool setUserAsOwner )
		{
			// User permissions need a SID to attach to, while the everyone and administrator rules
			// use well-known SIDs and need none.
			if( userAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE &&
				userSid == null )
			{
				throw new ArgumentNullException( "userSid" );
			}

			DirectorySecurity securitySettings = new DirectorySecurity();
			if( grantPermissionsToAdministrators )
			{
				var builtinAdministrators = new SecurityIdentifier( WellKnownSidType.BuiltinAdministratorsSid, null );

				FileSystemAccessRule adminAccessRule = new FileSystemAccessRule( builtinAdministrators,
					FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.None, AccessControlType.Allow );
				securitySettings.AddAccessRule( adminAccessRule );

				// The creator rule is added only together with the administrators rule.
				if( creatorSid != null )
				{
					FileSystemAccessRule creatorAccessRule = new FileSystemAccessRule( creatorSid,
						FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
						PropagationFlags.None, AccessControlType.Allow );
					securitySettings.AddAccessRule( creatorAccessRule );
				}
			}

			if( everyoneAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE )
			{
				// Flags combine, so READ|CHANGE gives ReadAndExecute|Modify; a value other than
				// NONE that has none of the three bits throws NotSupportedException.
				int fileSystemRights = 0;

				if( ( everyoneAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_READ ) != 0 )
					fileSystemRights |= ( int )FileSystemRights.ReadAndExecute;
				if( ( everyoneAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_CHANGE ) != 0 )
					fileSystemRights |= ( int )FileSystemRights.Modify;
				if( ( everyoneAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_FULL ) != 0 )
					fileSystemRights |= ( int )FileSystemRights.FullControl;
				if( fileSystemRights == 0 )
					throw new NotSupportedException();

				var everyone = new SecurityIdentifier( WellKnownSidType.WorldSid, null );
				// ContainerInherit|ObjectInherit with PropagationFlags.None applies the rule to
				// the folder and passes it down to every subfolder and file.
				FileSystemAccessRule everyoneAccessRule = new FileSystemAccessRule( everyone, (FileSystemRights)fileSystemRights,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow );
				securitySettings.AddAccessRule( everyoneAccessRule );
			}

			if( userAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE )
			{
				int fileSystemRights = 0;

				if( ( userAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_READ ) != 0 )
					fileSystemRights |= ( int )FileSystemRights.ReadAndExecute;
				if( ( userAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_CHANGE ) != 0 )
					fileSystemRights |= ( int )FileSystemRights.Modify;
				if( ( userAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_FULL ) != 0 )
					fileSystemRights |= ( int )FileSystemRights.FullControl;
				if( fileSystemRights == 0 )
					throw new NotSupportedException();

				FileSystemAccessRule userAccessRule = new FileSystemAccessRule( userSid, (FileSystemRights)fileSystemRights,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow );
				securitySettings.AddAccessRule( userAccessRule );
			}

			// setUserAsOwner expects userSid to be set.
			if( setUserAsOwner )
				securitySettings.SetOwner( userSid );

			return securitySettings;
		}

		protected void ExecuteIOOperation( IOOperation operation )
		{
			NetworkCredential impersonalizationCredential = CredentialProvider.GetCredential( User );

			try
			{
				ExecuteIOOperationContext context = new ExecuteIOOperationContext( impersonalizationCredential, User );
				using( context )
				{
					// There is no impersonation when the operation reports that its share can be
					// reached or that it has no share to check.
					if( operation.CanExecuteUnderCurrentAccount() )
					{
						operation.Execute( context );
						return;
					}

					// Impersonation lasts until the using block disposes the context; with a null
					// credential Impersonate returns false and the operation still runs as the
					// current account.
					context.Impersonate();
					operation.Execute( context );
				}
			}
			finally
			{
				// Runs even when Execute throws, so warnings logged before the failure still reach
				// the caller.
				LogEntries.AddRange( operation.LogEntries );
			}
		}

		protected abstract class IOOperation
		{
			/// <summary>
			/// Derived operations add warnings here, and ExecuteIOOperation copies them out
			/// afterwards.
			/// </summary>
			private List<AdmExecutionLogEntry> logEntries = new List<AdmExecutionLogEntry>();

			public IList<AdmExecutionLogEntry> LogEntries
			{
				get
				{
					return logEntries;
				}
			}

			public abstract bool CanExecuteUnderCurrentAccount();

			public abstract void Execute( ExecuteIOOperationContext context );

			protected static bool CanAccessShare( string directoryPath )
			{
				UncPath directoryPathAsUncPath;

				// A local or non-UNC path has no share to test, so it counts as reachable.
				if( !UncPath.TryParse( directoryPath, out directoryPathAsUncPath ) )
					return true;

				return CanAccessShare( directoryPathAsUncPath );
			}

			protected static bool CanAccessShare( UncPath directoryPath )
			{
				try
				{
					// Only whether this call succeeds matters; its result is ignored.
					NetworkShareUtils.GetShareInfo( directoryPath.ServerName, directoryPath.ShareName );
					return true;
				}
				catch( UnauthorizedAccessException )
				{
					// Access denied is the only case that forces impersonation; other COM failures
					// fall through to true.
					return false;
				}
				catch( COMException )
				{
				}

				return true;
			}

			protected static void EnsureAdministratorsHavePermissions( DirectoryInfo directory, ExecuteIOOperationContext context )
			{
				// A missing folder or denied access is ignored here, leaving the steps that follow
				// to fail on their own if rights are still lacking.
				try
				{
					// grant "full permissions" to "(me) BUILTIN\Administrators" group
					var accountSid = context.GetCurrentAccountSid() ?? new SecurityIdentifier( WellKnownSidType.BuiltinAdministratorsSid, null );

					var fileSystemAccessRule = new FileSystemAccessRule(
						accountSid,
						FileSystemRights.FullControl,
						InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow );

					// Writing a fresh security object that sets only the owner changes ownership
					// first; as owner, the account can then read and rewrite the DACL, which is
					// re-read so the added rule keeps the existing entries.
					var directorySecurity = new DirectorySecurity();
					directorySecurity.SetOwner( accountSid );

					directory.SetAccessControl( directorySecurity );
					directorySecurity = directory.GetAccessControl();

					directorySecurity.AddAccessRule( fileSystemAccessRule );
					directory.SetAccessControl( directorySecurity );
				}
				catch( DirectoryNotFoundException )
				{
				}
				catch( UnauthorizedAccessException )
				{
				}
			}
		}

		[SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "This is an isolated part of the implementation." )]
		protected sealed class ExecuteIOOperationContext : IDisposable
		{
			/// <summary>
			/// Static and shared by every context, which is why SidTranslationCache locks its
			/// dictionary.
			/// </summary>
			private static SidTranslationCache sidTranslationCache = new SidTranslationCache();
			private IDisposable impersonalizationContext;
			private NetworkCredential impersonalizationCredential;
			private IAdmObject user;

			public ExecuteIOOperationContext( NetworkCredential impersonalizationCredential, IAdmObject user )
			{
				this.impersonalizationCredential = impersonalizationCredential;
				this.user = user;
			}

			public void Dispose()
			{
				// Clearing the field makes a second Dispose do nothing and turns Impersonated
				// false.
				if( this.impersonalizationContext != null )
				{
					this.impersonalizationContext.Dispose();
					this.impersonalizationContext = null;
				}
			}

			public NetworkCredential ImpersonalizationCredential
			{
				get
				{
					return this.impersonalizationCredential;
				}
			}

			public bool Impersonated
			{
				get
				{
					return ( this.impersonalizationContext != null );
				}
			}

			public bool Impersonate()
			{
				if( this.impersonalizationCredential == null )
					return false;

				// A NEW_CREDENTIALS logon uses the credential for outbound network access while
				// the local identity stays the same.
				this.impersonalizationContext = Impersonator.Instance.Impersonate(
					this.impersonalizationCredential, LOGON32_LOGON.LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER.LOGON32_PROVIDER_WINNT50 );
				return true;
			}

			public string BuildAccessDeniedMessage( string serviceAdminOnlyTemplate, string twoUsersTemplate, string computerName )
			{
				// Without a credential, only the computer name fills {0}; otherwise the computer
				// name and the credential's user name fill {0} and {1}.
				if( impersonalizationCredential == null )
					return string.Format( CultureInfo.CurrentCulture, serviceAdminOnlyTemplate,
						computerName );

				return string.Format( CultureInfo.CurrentCulture, twoUsersTemplate,
					computerName, NetworkCredentialHelper.ExtractUserName( impersonalizationCredential ) );
			}

			public SecurityIdentifier GetCurrentAccountSid()
			{
				// While impersonating, the SID comes from the credential's user name rather than
				// the process token; a null result tells the caller to fall back.
				if( Impersonated )
				{
					if( ImpersonalizationCredential == null )
						return null;

					return this.TranslateToSid( this.ImpersonalizationCredential );
				}

				// When not impersonating, this is the SID of the process's own Windows identity.
				WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
				if( windowsIdentity == null )
					return null;

				return windowsIdentity.User;
			}

			private SecurityIdentifier TranslateToSid( NetworkCredential networkCredential )
			{
				// Any failure during translation yields null instead of an exception.
				try
				{
					string accountName = NetworkCredentialHelper.ExtractUserName( networkCredential );
					// Lookup ignores case; a stored null counts as a miss and is translated again.
					SecurityIdentifier accountSid = sidTranslationCache.GetSid( accountName );
					if( accountSid == null )
					{
						// The account name is resolved against the domain taken from the user
						// object's distinguished name.
						string objectDomain = DirectoryObjectInfo.GetObjectDomain( user.ObjectInfo.DN );
						accountSid = ObjectNameTranslator.TranslateAccountNameToSid( accountName, networkCredential, objectDomain ).SecurityIdentifier;
						sidTranslationCache.SetSid( accountName, accountSid );
					}

					return accountSid;
				}
				catch( Exception )
				{
				}

				return null;
			}

			private class SidTranslationCache
			{
				private Dictionary<string, SecurityIdentifier> items = new Dictionary<string, SecurityIdentifier>( StringComparer.OrdinalIgnoreCase );

				public SecurityIdentifier GetSid( string accountName )
				{
					lock( this.items )
					{
						SecurityIdentifier accountSid;
						if( this.items.TryGetValue( accountName, out accountSid ) )
							return accountSid;

						return null;
					}
				}

				public void SetSid( string accountName, SecurityIdentifier accountSid )
				{
					lock( this.items )
					{
						this.items[ accountName ] = accountSid;
					}
				}
			}
		}
	}
}
