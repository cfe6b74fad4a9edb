/*
 * Supplies the authenticated user's account info from the principal already attached to the
 * execution context, so the base class can load that user's directory object.
 */
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using System;
using System.Net;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{	
	public class AuthenticatedUserInfoProvider : AuthenticatedUserInfoProviderBase
	{
		private ExecutionContext executionContext;
		
		public AuthenticatedUserInfoProvider(IAdmObjectProvider objectProvider, IResourceProvider resourceProvider, 
			ExecutionContext executionContext)
			: base(objectProvider, resourceProvider)
		{
			if (executionContext == null)
			{
				throw new ArgumentNullException("executionContext");
			}

			this.executionContext = executionContext;
		}

		public override AuthenticatedUserAccountInfo GetAuthUserInfo()
		{
			// Both the principal and its account info must be present; otherwise the request gets
			// a WebApiException with status NotFound.
			if (executionContext.Principal != null && executionContext.Principal.AccountInfo != null)
			{
				return executionContext.Principal.AccountInfo;
			}
			else
			{
				throw new WebApiException(Strings.ErrorNoAuthAccountInfo, HttpStatusCode.NotFound);
			}
		}
	}
}
