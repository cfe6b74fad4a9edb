/*
 * Supports home-directory operations on a user. It reads the user's homeDirectory attribute as a
 * UNC path, builds directory ACLs from permission flag enums, and runs file-system work items
 * either under the current account or impersonated with the credential the provider returns for
 * the user. ExecuteIOOperation creates a per-call context and decides whether to impersonate.
 * Whether the work succeeds or throws, it then replays the work item's log entries to the log
 * action, if one is set. The context records whether impersonation is active, so
 * GetCurrentAccountSid can report the account that actually touches the disk. It resolves a
 * credential's user name to a SID over LDAP, using a process-wide cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory
{
	internal abstract class HomeDirectoryOperationBase : UserExtraOperation
	{
		public abstract override object Execute();

		protected HomeDirectoryOperationBase( AdsPath userPath, DirectoryConnectorOperationContext context,
			IOnPremiseObjectOperationCredentialProvider credentialProvider ) :
			base( userPath, context, credentialProvider )
		{
		}

		/// <summary>
		/// Returns null when homeDirectory is unset or empty. Throws InvalidOperationException when
		/// a value is present but UncPath.TryParse rejects it.
		/// </summary>
		protected UncPath UserCurrentHomeDirectoryAsUncPath
		{
			get
			{
				string value = DirectoryConnectorProvider.Instance.OnPremiseConnector.GetPropertyValue<string>(
					UserPath, "homeDirectory", Context );
				if ( string.IsNullOrEmpty( value ) )
				{
					return null;
				}

				UncPath directoryPath;
				if ( !UncPath.TryParse( value, out directoryPath ) )
				{
					throw new InvalidOperationException( Strings.ErrorHomeDirectoryPathHasInvalidFormat );
				}

				return directoryPath;
			}
		}

		/// <summary>
		/// Builds a fresh descriptor holding only allow rules. Each rule uses ContainerInherit and
		/// ObjectInherit with no propagation limits, so it covers the folder, its subfolders and
		/// its files. The Administrators rule and the creator rule are added only when
		/// grantPermissionsToAdministrators is true, so a creatorSid passed with false is ignored.
		/// </summary>
		protected static DirectorySecurity CreateDirectorySecurity( bool grantPermissionsToAdministrators,
			ADM_USERACCESSPERMISSION_ENUM everyoneAccessPermissions,
			ADM_USERACCESSPERMISSION_ENUM userAccessPermissions,
			SecurityIdentifier userSid, SecurityIdentifier creatorSid, bool setUserAsOwner )
		{
			// A user rule cannot be built without a SID, so requesting user permissions with a
			// null userSid fails before any rule is added.
			if (
				userAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE && userSid == null )
			{
				throw new ArgumentNullException( "userSid" );
			}

			DirectorySecurity directorySecurity = new DirectorySecurity();

			if ( grantPermissionsToAdministrators )
			{
				FileSystemAccessRule adminAccessRule = new FileSystemAccessRule(
					new SecurityIdentifier( WellKnownSidType.BuiltinAdministratorsSid, null ),
					FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.None,
					AccessControlType.Allow );
				directorySecurity.AddAccessRule( adminAccessRule );
				if ( creatorSid != null )
				{
					FileSystemAccessRule creatorAccessRule = new FileSystemAccessRule(
						creatorSid,
						FileSystemRights.FullControl,
						InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
						PropagationFlags.None,
						AccessControlType.Allow );
					directorySecurity.AddAccessRule( creatorAccessRule );
				}
			}

			if ( everyoneAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE )
			{
				// Each known flag ORs in its rights. For example, READ plus CHANGE gives
				// ReadAndExecute plus Modify, and Modify already includes ReadAndExecute. A value
				// that is not NONE but has none of the three known bits leaves rights at 0 and
				// throws NotSupportedException.
				int rights = 0;
				if ( ( everyoneAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_READ ) != 0 )
				{
					rights |= ( int ) FileSystemRights.ReadAndExecute;
				}

				if ( ( everyoneAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_CHANGE ) != 0 )
				{
					rights |= ( int ) FileSystemRights.Modify;
				}

				if ( ( everyoneAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_FULL ) != 0 )
				{
					rights |= ( int ) FileSystemRights.FullControl;
				}

				if ( rights == 0 )
				{
					throw new NotSupportedException();
				}

				FileSystemAccessRule everyoneAccessRule = new FileSystemAccessRule(
					new SecurityIdentifier( WellKnownSidType.WorldSid, null ),
					( FileSystemRights ) rights,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.None,
					AccessControlType.Allow );
				directorySecurity.AddAccessRule( everyoneAccessRule );
			}

			if ( userAccessPermissions != ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_NONE )
			{
				// Maps the user's flags to rights the same way as the Everyone rule above,
				// including the NotSupportedException for unknown non-NONE values.
				int rights = 0;
				if ( ( userAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_READ ) != 0 )
				{
					rights |= ( int ) FileSystemRights.ReadAndExecute;
				}

				if ( ( userAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_CHANGE ) != 0 )
				{
					rights |= ( int ) FileSystemRights.Modify;
				}

				if ( ( userAccessPermissions & ADM_USERACCESSPERMISSION_ENUM.ADM_USERACCESSPERMISSION_FULL ) != 0 )
				{
					rights |= ( int ) FileSystemRights.FullControl;
				}

				if ( rights == 0 )
				{
					throw new NotSupportedException();
				}

				FileSystemAccessRule userAccessRule = new FileSystemAccessRule( userSid, ( FileSystemRights ) rights,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.None,
					AccessControlType.Allow );
				directorySecurity.AddAccessRule( userAccessRule );
			}

			if ( setUserAsOwner )
			{
				directorySecurity.SetOwner( userSid );
			}

			return directorySecurity;
		}

		protected void ExecuteIOOperation( IOOperation operation )
		{
			ExecuteIOOperationContext context;
			// The credential is fetched outside the try, so a failure here skips the log replay in
			// the finally block.
			NetworkCredential credential = CredentialProvider.GetCredential( UserPath );
			try
			{
				context = new ExecuteIOOperationContext( credential, UserPath );
				// Runs directly when the work item reports that the current account is enough, or
				// when the provider returned no credential to impersonate with.
				if ( operation.CanExecuteUnderCurrentAccount() || context.ImpersonalizationCredential == null )
				{
					operation.Execute( context );
					return;
				}

				// LOGON32_LOGON_NEW_CREDENTIALS applies the supplied credential to outbound
				// network access, while the local identity stays unchanged.
				Impersonator.Instance.RunImpersonated( context.ImpersonalizationCredential,
					LOGON32_LOGON.LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER.LOGON32_PROVIDER_WINNT50, () =>
					{
						// The flag is set only inside the impersonated callback and is reset in
						// finally, so GetCurrentAccountSid switches to the credential's account
						// only while impersonation is actually active.
						context.Impersonated = true;
						try { operation.Execute( context ); }
						finally { context.Impersonated = false; }
					} );
			}
			finally
			{
				// Log entries are replayed even when the operation throws, so partial progress is
				// still reported.
				if ( Context.LogMessageAction != null )
				{
					foreach ( AdmExecutionLogEntry entry in operation.LogEntries )
					{
						Context.LogMessageAction( entry );
					}
				}
			}
		}

		/// <summary>
		/// A unit of file-system work. Subclasses decide whether impersonation is needed and append
		/// entries to LogEntries, which ExecuteIOOperation forwards after execution.
		/// </summary>
		protected abstract class IOOperation
		{
			public abstract bool CanExecuteUnderCurrentAccount();

			public abstract void Execute( ExecuteIOOperationContext context );

			public IList<AdmExecutionLogEntry> LogEntries => logEntries;

			protected static bool CanAccessShare( string directoryPath )
			{
				UncPath uncPath;
				// Local or otherwise non-UNC paths skip the share check and are reported as
				// accessible.
				if ( !UncPath.TryParse( directoryPath, out uncPath ) )
				{
					// Not an UNC path, and thus not a share.
					return true;
				}

				return CanAccessShare( uncPath );
			}

			protected static bool CanAccessShare( UncPath directoryPath )
			{
				try
				{
					return NetworkShareUtils.CanAccessShare( directoryPath.ServerName, directoryPath.ShareName );
				}
				catch ( COMException )
				{
					return true;
				}
			}

			/// <summary>
			/// Ownership is taken before the DACL is edited, because the owner can then read and
			/// rewrite the DACL even when the current rules deny it. Uses the SID of the account
			/// doing the work and falls back to Builtin Administrators when that SID is unknown. A
			/// missing directory or an access denial is swallowed.
			/// </summary>
			protected static void EnsureAdministratorsHavePermissions( DirectoryInfo directory,
				ExecuteIOOperationContext context )
			{
				try
				{
					SecurityIdentifier administratorsSid = context.GetCurrentAccountSid();
					if ( administratorsSid == null )
					{
						administratorsSid = new SecurityIdentifier( WellKnownSidType.BuiltinAdministratorsSid, null );
					}

					FileSystemAccessRule adminAccessRule = new FileSystemAccessRule(
						administratorsSid,
						FileSystemRights.FullControl,
						InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
						PropagationFlags.None,
						AccessControlType.Allow );

					DirectorySecurity directorySecurity = new DirectorySecurity();
					directorySecurity.SetOwner( administratorsSid );

					// This descriptor carries only an owner change, so only the owner is written
					// and the existing rules are kept.
					directory.SetAccessControl( directorySecurity );

					// The ACL is re-read after the ownership change so that the new rule is merged
					// into the existing rules rather than replacing them.
					directorySecurity = directory.GetAccessControl();
					directorySecurity.AddAccessRule( adminAccessRule );
					directory.SetAccessControl( directorySecurity );
				}
				catch ( DirectoryNotFoundException )
				{
				}
				catch ( UnauthorizedAccessException )
				{
					//Ignore errors, administrator just does not have permissions to the resource.
				}
			}

			private readonly List<AdmExecutionLogEntry> logEntries = new List<AdmExecutionLogEntry>();
		}

		/// <summary>
		/// Holds the credential and user path for one ExecuteIOOperation call, plus the
		/// impersonation flag, which is mutable and changes during execution.
		/// </summary>
		protected sealed class ExecuteIOOperationContext
		{
			public ExecuteIOOperationContext( NetworkCredential impersonalizationCredential,
				AdsPath userPath )
			{
				this.impersonalizationCredential = impersonalizationCredential;
				this.userPath = userPath;
			}

			public NetworkCredential ImpersonalizationCredential => impersonalizationCredential;

			public bool Impersonated
			{
				get { return impersonated; }
				set { impersonated = value; }
			}

			/// <summary>
			/// Without a credential, the first template gets only the computer name. Otherwise the
			/// second template also gets the user name taken from the credential as its second
			/// argument.
			/// </summary>
			public string BuildAccessDeniedMessage( string serviceAdminOnlyTemplate, string twoUsersTemplate, string computerName )
			{
				if ( impersonalizationCredential == null )
				{
					return string.Format( CultureInfo.CurrentCulture, serviceAdminOnlyTemplate, computerName );
				}

				return string.Format( CultureInfo.CurrentCulture, twoUsersTemplate, computerName,
					NetworkCredentialHelper.ExtractUserName( impersonalizationCredential ) );
			}

			/// <summary>
			/// While impersonating, returns the credential's SID, or null when there is no
			/// credential or translation fails. Otherwise returns the user SID of the current
			/// Windows identity.
			/// </summary>
			public SecurityIdentifier GetCurrentAccountSid()
			{
				if ( Impersonated )
				{
					if ( ImpersonalizationCredential == null )
					{
						return null;
					}

					return TranslateToSid( ImpersonalizationCredential );
				}

				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				if ( identity == null )
				{
					return null;
				}

				return identity.User;
			}

			private SecurityIdentifier TranslateToSid( NetworkCredential networkCredential )
			{
				try
				{
					string userName = NetworkCredentialHelper.ExtractUserName( networkCredential );
					// On a cache miss, resolves the server for the domain of the user being
					// processed and translates the name there. Failures are not cached, so a later
					// call tries again.
					SecurityIdentifier cachedSid = sidTranslationCache.GetSid( userName );
					if ( cachedSid == null )
					{
						NtdsDirectoryIdentifier directoryIdentifier =
							DirectoryIdentifierPortResolver.Resolve( AdsiHelper.GetObjectDomain( userPath ) );
						cachedSid = TranslateAccountNameToSid( userName, networkCredential,
							directoryIdentifier.Server ).SecurityIdentifier;
						sidTranslationCache.SetSid( userName, cachedSid );
					}

					return cachedSid;
				}
				catch ( Exception )
				{
					// Ignore errors and assume that the administrators already have permissions.
					return null;
				}
			}

			[SuppressMessage( "Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults",
				MessageId = "Daldalio.Adaxes.Adsi.Sid.#op_Implicit(Daldalio.Adaxes.Interop.AdsSid)", Justification =
					"Sid conversion is required just to make sure the returned value is OK - " +
					"if it fails for some reason, exception will be thrown." )]
			private static Sid TranslateAccountNameToSid( string accountName, NetworkCredential credential,
				string serverName )
			{
				ExceptionHelper.ThrowIfNullOrEmpty( accountName, "accountName" );

				AdsPath path = ObjectNameTranslator.TranslateAccountNameToPath( accountName, credential, serverName );

				try
				{
					LdapDirectoryIdentifier directoryIdentifier =
						DirectoryIdentifierPortResolver.Resolve( path.Server );

					using ( LdapConnection connection =
						new LdapConnectionBuilder( directoryIdentifier, credential ).Build() )
					{
						LdapSearchHelper searchHelper = new LdapSearchHelper( connection );
						SearchResultEntry result = searchHelper.FetchSingleEntry( path.DN, true, new string[] { "objectSid" } );
						byte[] sidBytes = LdapSearchHelper.GetBinaryValue( result, "objectSid", true );
						return new Sid( sidBytes, 0 );
					}
				}
				catch ( DirectoryException e )
				{
					throw new DirectoryErrorExceptionBuilder( e, path.Server ).CreateException();
				}
			}

			/// <summary>
			/// Static, so all contexts on all threads share it, hence the locking inside. Entries
			/// are never removed.
			/// </summary>
			private static readonly SidTranslationCache sidTranslationCache = new SidTranslationCache();

			private class SidTranslationCache
			{
				public SecurityIdentifier GetSid( string accountName )
				{
					lock ( items )
					{
						SecurityIdentifier sid;
						if ( items.TryGetValue( accountName, out sid ) )
						{
							return sid;
						}

						return null;
					}
				}

				public void SetSid( string accountName, SecurityIdentifier accountSid )
				{
					lock ( items )
					{
						items[ accountName ] = accountSid;
					}
				}

				/// <summary>
				/// Keys are compared case-insensitively, so user names that differ only in letter
				/// case share one entry.
				/// </summary>
				private readonly Dictionary<string, SecurityIdentifier> items =
					new Dictionary<string, SecurityIdentifier>( StringComparer.OrdinalIgnoreCase );
			}

			private readonly NetworkCredential impersonalizationCredential;
			private readonly AdsPath userPath;
			private bool impersonated;
		}
	}
}
