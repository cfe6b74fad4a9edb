/*
 * Shares a user's existing home directory under a new share name and then sets `homeDirectory` to
 * `\\server\shareName`. `Execute` reads the current home directory and the user's SID, runs a
 * `CreateShareOperation` through the base class's `ExecuteIOOperation`, and updates the attribute
 * only once that returns. The operation checks that the folder exists, that the name is free and
 * that the folder is not already a share root. It then derives the folder's local path from its
 * parent share, builds a security descriptor from the permissions for Everyone and for the user,
 * and creates the share.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.HomeDirectory
{
	internal class AdmUserShareHomeDirectoryOperation : AdmUserHomeDirectoryOperation
	{
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);
		private const int E_ACCESSDENIED = unchecked((int)0x80070005);
		private string shareName;
		private string shareComment;
		/// <summary>
		/// Checked by the argument validator and stored as the share's maximum number of uses.
		/// </summary>
		private int concurrentConnectionsLimit;
		private ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone;
		private ADM_USERACCESSPERMISSION_ENUM permissionsForUser;
		public AdmUserShareHomeDirectoryOperation(AdmUser user, string shareName, string shareComment, int concurrentConnectionsLimit,
			ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone, ADM_USERACCESSPERMISSION_ENUM permissionsForUser, IAdmObjectOperationCredentialProvider credentialProvider) 
			: base(user, credentialProvider)
		{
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
			UncPath userCurrentHomeDirectoryUncPath = this.UserCurrentHomeDirectoryAsUncPath;
			if (userCurrentHomeDirectoryUncPath == null)
			{
				throw new DirectoryComException(Strings.ErrorCantShareHomeDirectoryItNotSpecified, E_ADS_PROPERTY_NOT_FOUND);
			}
			// The SID is read from the binary `objectSid` at offset 0 and is used to grant
			// `permissionsForUser` on the new share.
			SecurityIdentifier userSid = new SecurityIdentifier((byte[])this.User.Get("objectSid"), 0);

			CreateShareOperation createShareOperation = new CreateShareOperation(
				shareName, shareComment, concurrentConnectionsLimit, permissionsForEveryone, permissionsForUser, userCurrentHomeDirectoryUncPath, userSid);
			
			ExecuteIOOperation(createShareOperation);
			this.User.Put("homeDirectory", new UncPath(userCurrentHomeDirectoryUncPath.ServerName, 
				this.shareName, null).ToString());
			this.User.SetInfoEx(new string[] { "homeDirectory" });

			return null;
		}

		private class CreateShareOperation : AdmUserHomeDirectoryOperation.IOOperation
		{
			private string shareName;
			private string shareComment;
			private int concurrentConnectionsLimit;
			private ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone;
			private ADM_USERACCESSPERMISSION_ENUM permissionsForUser;
			/// <summary>
			/// The user's current home directory, the folder that becomes the share.
			/// </summary>
			private UncPath newShareUncPath;
			private SecurityIdentifier userSid;
			public CreateShareOperation(string shareName, string shareComment, int concurrentConnectionsLimit,
				ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone, ADM_USERACCESSPERMISSION_ENUM permissionsForUser,
				UncPath newShareUncPath, SecurityIdentifier userSid)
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
				return AdmUserHomeDirectoryOperation.IOOperation.CanAccessShare(newShareUncPath);
			}
			public override void Execute(AdmUserHomeDirectoryOperation.ExecuteIOOperationContext context)
			{
				if (!System.IO.Directory.Exists(newShareUncPath.ToString()))
				{
					throw new DirectoryNotFoundException(
						string.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorCantShareHomeDirectoryDoesNotExistTemplate, newShareUncPath));
				}
				try
				{
					// The new name must not already be used by any share on the same server.
					if (NetworkShareUtils.DoesShareExist(newShareUncPath.ServerName, shareName))
					{
						throw new IOException(
							string.Format(
								CultureInfo.CurrentCulture,
								Strings.ErrorCantShareHomeDirectoryShareExistsTemplate, shareName));
					}
					// A folder that is already a share root is refused instead of being given a
					// second share.
					if (NetworkShareUtils.DoesUncPathPointToExistentShare(newShareUncPath))
					{
						throw new IOException(Strings.ErrorHomeDirectoryItsAlreadyShared);
					}
					SHARE_INFO_502 shareInfo = new SHARE_INFO_502();
					shareInfo.shi502_netname = this.shareName;
					Interop.SHARE_INFO_WITH_SECURITY_DESCRIPTOR parentDirectoryShareInfo 
						= NetworkShareUtils.GetShareInfo(newShareUncPath.ServerName, newShareUncPath.ShareName);
					shareInfo.shi502_path = Path.Combine(parentDirectoryShareInfo.shareInfo.shi502_path, newShareUncPath.Path);
					shareInfo.shi502_type = 0;
					shareInfo.shi502_remark = this.shareComment;
					shareInfo.shi502_permissions = 0;
					shareInfo.shi502_max_uses = this.concurrentConnectionsLimit;
					shareInfo.shi502_current_uses = 0;
					shareInfo.shi502_passwd = null;
					shareInfo.shi502_reserved = 0;
					IntPtr securityDescriptorBinaryFormInMemory = IntPtr.Zero;
					try
					{
						SecurityIdentifier currentAccountSid = context.GetCurrentAccountSid();
						byte[] securityDescriptorBinaryForm = CreateDirectorySecurity(
							false, 
							permissionsForEveryone,
							permissionsForUser, 
							userSid,
							currentAccountSid, false)
							.GetSecurityDescriptorBinaryForm();
						// Byte elements have size 1, so this allocates exactly the descriptor's
						// length. The buffer must stay valid until `CreateShare` returns and is
						// freed in the `finally` block.
						securityDescriptorBinaryFormInMemory = Marshal.AllocHGlobal(Marshal.SizeOf(securityDescriptorBinaryForm[0]) * securityDescriptorBinaryForm.Length);
						Marshal.Copy(securityDescriptorBinaryForm, 0, securityDescriptorBinaryFormInMemory, securityDescriptorBinaryForm.Length);
						shareInfo.shi502_security_descriptor = securityDescriptorBinaryFormInMemory;
						NetworkShareUtils.CreateShare(newShareUncPath.ServerName, shareInfo);
					}
					finally
					{
						if (securityDescriptorBinaryFormInMemory != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(securityDescriptorBinaryFormInMemory);
						}
					}
				}
				catch (UnauthorizedAccessException e)
				{
					// Access denial while checking or creating the share becomes a directory COM
					// error carrying `E_ACCESSDENIED`, with the message built by the context for
					// the target server.
					throw new DirectoryComException(
						context.BuildAccessDeniedMessage(
							AdsiStrings.ErrorAccessDenidToShareDirectoryTemplate,
							AdsiStrings.ErrorAccessDenidToShareDirectoryTwoUsersTemplate,
							newShareUncPath.ServerName), E_ACCESSDENIED, e);
				}
			}
		}
    }
}
