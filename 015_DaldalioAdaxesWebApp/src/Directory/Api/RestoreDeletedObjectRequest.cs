using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Exceptions;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Restores a deleted object to target container with an optional new name
	/// </summary>
	public class RestoreDeletedObjectRequest : DirectoryObjectRequestBase,
		MediatR.IRequest<OperationResult>
	{
		/// <summary>
		/// DN of container where to restore deleted object
		/// </summary>
		[Required]
		public DirectoryObjectKey TargetContainer
		{
			get;
			set;
		}

		/// <summary>
		/// New name for deleted object
		/// </summary>
		public string NewName
		{
			get;
			set;
		}

		/// <summary>
		/// When specified, checks whether Recycle Bin is enabled in the domain of the target container
		/// </summary>
		public bool CheckRecycleBinEnabled
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Represents a class which handles <see cref="RestoreDeletedObjectRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(MediatR.IRequestHandler<RestoreDeletedObjectRequest, OperationResult>))]
	public class RestoreDeletedObjectRequestHandler : AppDirectoryObjectRequestHandlerBase,
		MediatR.IRequestHandler<RestoreDeletedObjectRequest, OperationResult>
	{
		#region Construction

		private readonly IManagedDomainsUtils domainsUtils;
		private readonly IResourceProvider resourceProvider;

		public RestoreDeletedObjectRequestHandler(IDirectoryObjectRequestHandlerContext context,
			IManagedDomainsUtils domainsUtils, IResourceProvider resourceProvider)
			: base(context)
		{
			this.domainsUtils = domainsUtils;
			this.resourceProvider = resourceProvider;
		}
		#endregion

		#region IRequestHandler Implementation

		public async Task<OperationResult> Handle(RestoreDeletedObjectRequest request,
			CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// The permission is checked before the target container is looked up, so a refused
			// request makes no lookup.
			EnsureOperationIsAllowed(ConfigurationRestrictor.RestoreDeletedObjects);

			IDirectoryObject targetObject = await GetDirectoryObjectAsync(request.TargetContainer);

			// Checks if Recycle Bin is enabled in the target domain.
			if (request.CheckRecycleBinEnabled)
			{
				ManagedDomainDto domain = domainsUtils.GetObjectDomain(targetObject.GetObjectDN());

				if (domain != null && !domain.IsRecycleBinEnabled)
				{
					return new OperationResult(
						new UnwillingToPerformException(
							string.Format(CultureInfo.CurrentCulture,
								resourceProvider.GetString("Directory.RecycleBinDisabledError_Srv"),
								domain.Name)));
				}
			}

			// A null NewName is passed through as it stands; the operation decides how it is
			// handled.
			var operation = new RestoreHereOperation(targetObject, request.DirectoryObject, request.NewName);
			OperationResult result = await Context.OperationExecutor.ExecuteOperationAsync(operation);
			return result;
		}
		#endregion
	}
}
