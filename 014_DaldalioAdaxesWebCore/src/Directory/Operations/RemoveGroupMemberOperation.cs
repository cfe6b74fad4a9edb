/*
 * Removes a member from a group. The operation object must be a group, otherwise the request fails
 * with the given error template. The member key is resolved to a directory object first. A foreign
 * security principal is followed through its objectSid to the object it stands for. A member whose
 * class the host app cannot read is treated as not found.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Group.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class RemoveGroupMemberOperation(RemoveGroupMemberRequest request)
	: DirectoryRequestOperation<RemoveGroupMemberRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.RemoveMember);
	}

	protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		var memberObj = await GetMemberAsync(Request.Member);
		return await obj.As<IDirectoryGroup>(Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate)
			.RemoveMemberAsync(memberObj);
	}

	/// <summary>
	/// Here and in the catch below, a missing member becomes ItemNotFoundException carrying only
	/// the original message.
	/// </summary>
	[SuppressMessage("csharpsquid", "S3928")]
	private async Task<IDirectoryObject> GetMemberAsync(DirectoryObjectKey key)
	{
		try
		{
			var obj = await Context.DirectoryObjectProvider.GetObjectAsync(key);
			// The class is compared case-insensitively, so "ForeignSecurityPrincipal" also
			// matches.
			if (string.Equals(obj.Class,
				    "foreignSecurityPrincipal",
				    StringComparison.OrdinalIgnoreCase))
			{
				var sid = await obj.GetPropertyValueAsync<string>("objectSid");
				// The SID is parsed as a key and resolved through GetDirectoryObjectAsync, and the
				// object it points to is returned as the member.
				return await GetDirectoryObjectAsync(DirectoryObjectKey.Parse(sid));
			}

			// Unreadable types are reported as not found instead of forbidden, so the caller
			// cannot tell they exist.
			if (!Context.HostAppOperationsSettings.IsObjectTypeReadable(obj.Class))
			{
				throw new DirectoryObjectNotFoundException(null);
			}

			return obj;
		}
		catch (DirectoryObjectNotFoundException e)
		{
			throw new ItemNotFoundException(e.Message);
		}
	}
}
