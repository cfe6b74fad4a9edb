/*
 * Restores a deleted object into a target container once the host app's restore setting allows it,
 * optionally under a new name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class RestoreHereOperation(
	RestoreDeletedObjectRequest request,
	IManagedDomainsUtils domainsUtils,
	IResourceProvider resourceProvider)
	: DirectoryRequestOperation<RestoreDeletedObjectRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.RestoreDeletedObjects);
	}

	/// <summary>
	/// The operation's object is the destination container; the deleted object is identified by
	/// Request.DirectoryObject.
	/// </summary>
	protected override Task<IDirectoryObject> GetOperationObjectAsync()
	{
		return GetDirectoryObjectAsync(Request.TargetContainer);
	}

	[SuppressMessage("ReSharper", "AccessToDisposedClosure")]
	protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject targetContainer)
	{
		// The recycle bin check runs only when the request asks for it. If the container's domain
		// cannot be determined, the restore goes ahead.
		if (Request.CheckRecycleBinEnabled)
		{
			var domain = domainsUtils.GetObjectDomain(targetContainer.GetObjectDN());
			if (domain != null && !domain.IsRecycleBinEnabled)
			{
				// A disabled recycle bin is returned as a failed result naming the domain, not
				// thrown.
				return new(new UnwillingToPerformException(string.Format(CultureInfo.CurrentCulture,
					resourceProvider.GetString("Directory.RecycleBinDisabledError_Srv"),
					domain.Name)));
			}
		}

		return await targetContainer.As<IDirectoryContainer>().RestoreHereAsync(Request.DirectoryObject,
			Request.NewName);
	}
}
