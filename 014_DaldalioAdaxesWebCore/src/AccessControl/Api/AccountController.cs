/*
 * Builds the signed-in caller's account info as a MediatR request handler. The auth user info
 * provider supplies the caller's SID, name, domain and flags, which are copied into an
 * AccountInfoDto. The handler looks up the caller's directory object only for users from a managed
 * domain, and converts it into a user DTO that includes the thumbnail photo. If that object is not
 * found, the DTO is returned without User set. The constructor rejects null dependencies, so
 * Handle uses them without further checks.
 */
using MediatR;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Threading;
using System.Threading.Tasks;
using LogStrings = Daldalio.Adaxes.Web.Core.Resources.LogStrings;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Api
{
	/// <summary>
	/// Retrieve info about own account
	/// </summary>
	public class GetMyAccountInfoRequest : IRequest<AccountInfoDto>
	{
	}

	/// <summary>
	/// Handler for get my account info requests
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetMyAccountInfoRequest, AccountInfoDto>))]
	public class GetMyAccountInfoRequestHandler : IRequestHandler<GetMyAccountInfoRequest, AccountInfoDto>
	{
		private readonly IDirectoryObjectProvider objectProvider;
		private readonly IAuthenticatedUserInfoProvider accountInfoProvider;
		/// <summary>
		/// A delegate, called with a null first argument and a thumbnail flag, that yields the
		/// parameters for converting a directory object into a DTO.
		/// </summary>
		private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="objectProvider">Provider to obtain object instances.</param>
		/// <param name="accountInfoProvider">Info about oneself provider.</param>
		public GetMyAccountInfoRequestHandler(IDirectoryObjectProvider objectProvider,
			IAuthenticatedUserInfoProvider accountInfoProvider,
			CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory)
		{
			// Null dependencies fail here at construction rather than later inside Handle.
			ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));
			ExceptionHelper.ThrowIfNull(accountInfoProvider, nameof(accountInfoProvider));
			ExceptionHelper.ThrowIfNull(createDirectoryObjectParamsFactory, nameof(createDirectoryObjectParamsFactory));
			this.objectProvider = objectProvider;
			this.accountInfoProvider = accountInfoProvider;
			this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
		}

		public async Task<AccountInfoDto> Handle(GetMyAccountInfoRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			var authUserInfo = accountInfoProvider.GetAuthUserInfo();

			var account = new AccountInfoDto()
			{
				ObjectSid = authUserInfo.ObjectSid,
				Username = authUserInfo.Username,
				DomainName = authUserInfo.DomainName,
				FromManagedDomain = authUserInfo.IsFromManagedDomain,
				ServiceAdministrator = authUserInfo.IsServiceAdministrator,
			};

			// The lookup is skipped for users outside a managed domain, so User stays unset for
			// them.
			if (authUserInfo.IsFromManagedDomain)
			{
				try
				{
					// The SID from the auth info is the lookup key, so the object fetched is the
					// caller's own account.
					DirectoryObjectKey externalKey = new SidDirectoryObjectKey(authUserInfo.ObjectSid);
					IDirectoryObject objectInfo = await objectProvider.GetObjectAsync(externalKey);
					// The first argument is passed as null and photo fetching is switched on, so
					// the resulting DTO carries the thumbnail photo.
					var createDtoParams = createDirectoryObjectParamsFactory(null, fetchThumbnailPhoto: true);
					// The converted DTO is cast to DirectoryUserDto. Only
					// DirectoryObjectNotFoundException is caught below, so any other failure
					// propagates to the caller.
					account.User = (DirectoryUserDto)await objectInfo.ToDtoAsync(createDtoParams);
				}
				catch (DirectoryObjectNotFoundException)
				{
					// ignore, user object not found in the required domain
				}
			}

			return account;
		}
	}
}
