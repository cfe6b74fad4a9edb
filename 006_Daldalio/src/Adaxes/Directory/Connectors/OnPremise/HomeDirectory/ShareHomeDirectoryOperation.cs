/*
 * Shares a user's existing home directory and points the user's homeDirectory attribute at the new
 * share. Execute reads the current home directory as a UNC path and the user's SID, then runs
 * CreateShareOperation through the base class's ExecuteIOOperation. Only after that succeeds does
 * it update homeDirectory. CreateShareOperation checks that the folder exists and that neither the
 * share name nor the folder is already shared, works out the folder's local path on the server
 * from its parent share, builds a security descriptor from the requested permissions, and creates
 * the share.
 */
namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.HomeDirectory
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Adsi.Exceptions;
	using Daldalio.Adaxes.Adsi.Utils;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Utils;

	internal class ShareHomeDirectoryOperation : HomeDirectoryOperationBase
	{
		private readonly string shareName;
		private readonly string shareComment;
		private readonly int concurrentConnectionsLimit;
		private readonly ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone;
		private readonly ADM_USERACCESSPERMISSION_ENUM permissionsForUser;

		public ShareHomeDirectoryOperation(
			AdsPath userPath, 
			DirectoryConnectorOperationContext context, 
			IOnPremiseObjectOperationCredentialProvider credentialProvider,
			string shareName, 
			string shareComment, 
			int concurrentConnectionsLimit,
			ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone, 
			ADM_USERACCESSPERMISSION_ENUM permissionsForUser) 
			: base(userPath, context, credentialProvider)
		{
			// Arguments are validated in the constructor, so a bad share name or connection limit
			// fails before any directory or file system call.
			HomeDirectoryArgumentValidator.CheckShareNameArg(shareName, "shareName", false);
			HomeDirectoryArgumentValidator.CheckUserLimitArg(concurrentConnectionsLimit, "concurrentConnectionsLimit");
			this.shareName = shareName;
			this.shareComment = shareComment;
			this.concurrentConnectionsLimit = concurrentConnectionsLimit;
			this.permissionsForEveryone = permissionsForEveryone;
			this.permissionsForUser = permissionsForUser;
		}

		public override object Execute()
		{
			UncPath userHomeDirectoryPath = this.UserCurrentHomeDirectoryAsUncPath;
			if (userHomeDirectoryPath == null)
			{
				// No current home directory means there is nothing to share, so this is reported
				// as a directory COM error with a fixed HRESULT.
				throw new DirectoryComException(Strings.ErrorCantShareHomeDirectoryItNotSpecified, unchecked((int)0x8000500D));
			}

			OnPremiseDirectoryConnector connector = DirectoryConnectorProvider.Instance.OnPremiseConnector;
			byte[] userSidBinaryData = connector.GetPropertyValue<byte[]>(this.UserPath, "objectSid", this.Context);
			// The user's SID is parsed from the binary objectSid starting at offset 0 and is later
			// granted permissionsForUser on the share.
			SecurityIdentifier userSid = new SecurityIdentifier(userSidBinaryData, 0);
			CreateShareOperation createShareOperation =
				new CreateShareOperation(
					this.shareName, 
					this.shareComment, 
					this.concurrentConnectionsLimit, 
					this.permissionsForEveryone,
					this.permissionsForUser, 
					userHomeDirectoryPath,
					userSid);

			// If share creation throws, the homeDirectory attribute is left unchanged.
			this.ExecuteIOOperation(createShareOperation);
			
			PropertyModification[] modifications = new PropertyModification[]
			{
				new PropertyModification(
				"homeDirectory",
				ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
				new UncPath(userHomeDirectoryPath.ServerName, this.shareName, null).ToString())
			};
			connector.ModifyObject(this.UserPath, modifications, this.Context);
			return null;
		}

		private class CreateShareOperation : IOOperation
		{
			private readonly string shareName;
			private readonly string shareComment;
			private readonly int concurrentConnectionsLimit;
			private readonly ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone;
			private readonly ADM_USERACCESSPERMISSION_ENUM permissionsForUser;
			private readonly UncPath newShareUncPath;
			private readonly SecurityIdentifier userSid;

			public CreateShareOperation(
				string shareName, 
				string shareComment, 
				int concurrentConnectionsLimit, 
				ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone,
				ADM_USERACCESSPERMISSION_ENUM permissionsForUser, 
				UncPath newShareUncPath, 
				SecurityIdentifier userSid)
			{
				this.shareName = shareName;
				this.shareComment = shareComment;
				this.concurrentConnectionsLimit = concurrentConnectionsLimit;
				this.permissionsForEveryone = permissionsForEveryone;
				this.permissionsForUser = permissionsForUser;
				this.newShareUncPath = newShareUncPath;
				this.userSid = userSid;
			}

			public override bool CanExecuteUnderCurrentAccount()
			{
				// Delegates to the base check against the folder's UNC path to decide whether the
				// current account can do the work.
				return CanAccessShare(this.newShareUncPath);
			}

			public override void Execute(ExecuteIOOperationContext context)
			{
				// This check is outside the try block, so a missing folder surfaces as
				// DirectoryNotFoundException and is never turned into an access-denied error.
				if (!System.IO.Directory.Exists(this.newShareUncPath.ToString()))
				{
					throw new DirectoryNotFoundException(
						string.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorCantShareHomeDirectoryDoesNotExistTemplate,
							this.newShareUncPath));
				}

				try
				{
					// A share name already used on the server is rejected before anything is
					// created.
					if (NetworkShareUtils.DoesShareExist(this.newShareUncPath.ServerName, this.shareName))
					{
						throw new IOException(
							string.Format(
								CultureInfo.CurrentCulture,
								Strings.ErrorCantShareHomeDirectoryShareExistsTemplate,
								this.shareName));
					}

					// A folder that is already shared under any name is rejected too.
					if (NetworkShareUtils.DoesUncPathPointToExistentShare(this.newShareUncPath))
					{
						throw new IOException(Strings.ErrorHomeDirectoryItsAlreadyShared);
					}

					// Disk share with no password; max uses comes straight from the validated
					// concurrent connection limit.
					SHARE_INFO_502 shareInfo = new SHARE_INFO_502
					{
						shi502_netname = this.shareName,
						shi502_type = (int)SHARE_TYPE_ENUM.STYPE_DISKTREE,
						shi502_remark = this.shareComment,
						shi502_permissions = 0,
						shi502_max_uses = this.concurrentConnectionsLimit,
						shi502_current_uses = 0,
						shi502_passwd = null,
						shi502_reserved = 0
					};

					SHARE_INFO_WITH_SECURITY_DESCRIPTOR parentShareInfo = 
						NetworkShareUtils.GetShareInfo(this.newShareUncPath.ServerName, this.newShareUncPath.ShareName);
					shareInfo.shi502_path = Path.Combine(parentShareInfo.shareInfo.shi502_path, this.newShareUncPath.Path);

					IntPtr securityDescriptor = IntPtr.Zero;
					try
					{
						SecurityIdentifier currentUserSid = context.GetCurrentAccountSid();
						// The descriptor grants the requested rights to Everyone and to the user;
						// the current account's SID is passed as well.
						CommonObjectSecurity security = 
							CreateDirectorySecurity(
								false, 
								this.permissionsForEveryone,
								this.permissionsForUser,
								this.userSid, 
								currentUserSid, 
								false);

						byte[] sd = security.GetSecurityDescriptorBinaryForm();
						// Marshal.SizeOf of a byte is 1, so the unmanaged buffer is exactly
						// sd.Length bytes.
						securityDescriptor = 
							Marshal.AllocHGlobal(Marshal.SizeOf(sd[0]) * sd.Length);
						Marshal.Copy(sd, 0, securityDescriptor, sd.Length);
						shareInfo.shi502_security_descriptor = securityDescriptor;

						NetworkShareUtils.CreateShare(this.newShareUncPath.ServerName, shareInfo);
					}
					finally
					{
						// The unmanaged copy is needed only for the CreateShare call and is freed
						// whether that call succeeds or throws.
						if (securityDescriptor != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(securityDescriptor);
						}
					}
				}
				catch (UnauthorizedAccessException e)
				{
					// Access denied while checking or creating the share is rethrown as a
					// directory COM error with a message naming the server; the original exception
					// is kept as the inner exception.
					throw new DirectoryComException(
						context.BuildAccessDeniedMessage(
                            AdsiStrings.ErrorAccessDenidToShareDirectoryTemplate,
                            AdsiStrings.ErrorAccessDenidToShareDirectoryTwoUsersTemplate,
							this.newShareUncPath.ServerName
							), unchecked((int)0x80070005), e);
				}
			}
		}
	}
}
