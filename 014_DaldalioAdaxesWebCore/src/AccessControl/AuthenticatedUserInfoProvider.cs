/*
 * Resolves the authenticated user for the current request and is registered in DI as
 * IAuthenticatedUserInfoProvider. GetAuthUserInfo reads the account info from the request
 * principal. GetAuthUser uses that info to load the directory user object, first by DN and then by
 * SID. Both methods throw UnauthorizedAccessException when the info is missing or the user cannot
 * be found.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using System;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	[ServiceRegistration(typeof(IAuthenticatedUserInfoProvider))]
	public class AuthenticatedUserInfoProvider : IAuthenticatedUserInfoProvider
	{
		private readonly HttpRequestState requestState;
		private readonly IDirectoryObjectProvider objectProvider;

		public AuthenticatedUserInfoProvider(IDirectoryObjectProvider objectProvider, HttpRequestState requestState)
		{
			this.objectProvider = objectProvider ?? throw new ArgumentNullException("objectProvider");
			this.requestState = requestState ?? throw new ArgumentNullException("requestState");
		}

		public IDirectoryUser GetAuthUser()
		{
			AuthenticatedUserAccountInfo authUserInfo = GetAuthUserInfo();
			// A DN lookup that finds nothing is caught and falls through to the SID lookup.
			// Exceptions of any other type propagate.
			if (authUserInfo.ObjectDN != null)
			{
				try
				{
					DNDirectoryObjectKey key = new DNDirectoryObjectKey(authUserInfo.ObjectDN);
					return objectProvider.GetObject<IDirectoryUser>(key);
				}
				catch (DirectoryObjectNotFoundException)
				{
				}
			}
			// The SID is always present, so this lookup also covers accounts without a DN.
			try
			{
				SidDirectoryObjectKey sidKey = new SidDirectoryObjectKey(authUserInfo.ObjectSid);
				return objectProvider.GetObject<IDirectoryUser>(sidKey);
			}
			catch (DirectoryObjectNotFoundException)
			{
				// If neither lookup finds the account, the caller is told it may not read its own
				// account.
				throw new UnauthorizedAccessException(Strings.ErrorNotAllowedReadOwnAccount);
			}
		}

		public AuthenticatedUserAccountInfo GetAuthUserInfo()
		{
			if (requestState.Principal != null && requestState.Principal.AccountInfo != null)
			{
				return requestState.Principal.AccountInfo;
			}
			throw new UnauthorizedAccessException(Strings.ErrorNoAuthAccountInfo);
		}
	}
}
