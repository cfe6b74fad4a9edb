/*
 * Loads the authenticated user's directory object. Subclasses supply the account info, and
 * GetAuthUser resolves it through the object provider, first by DN and then by SID.
 */
using System;
using System.Web.Http;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public abstract class AuthenticatedUserInfoProviderBase : IAuthenticatedUserInfoProvider
	{
		private IAdmObjectProvider objectProvider;
		private IResourceProvider resourceProvider;

		public abstract AuthenticatedUserAccountInfo GetAuthUserInfo();

		protected AuthenticatedUserInfoProviderBase(IAdmObjectProvider objectProvider, IResourceProvider resourceProvider)
		{
			if (objectProvider == null)
			{
				throw new ArgumentNullException("objectProvider");
			}

			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}

			this.objectProvider = objectProvider;
			this.resourceProvider = resourceProvider;
		}

		public IAdmUserWrapper GetAuthUser()
		{
			var userInfo = GetAuthUserInfo();

			DirectoryObjectKey key;

			// A DN that no longer resolves is swallowed so the SID lookup gets a chance; only
			// DirectoryObjectNotFoundException is caught here.
			if (userInfo.ObjectDN != null)
			{
				try
				{
					key = new DNDirectoryObjectKey(userInfo.ObjectDN);
					return (IAdmUserWrapper)objectProvider.GetObject(key);
				}
				catch (DirectoryObjectNotFoundException)
				{
				}
			}
 
			try
			{
				key = new SidDirectoryObjectKey(userInfo.ObjectSid);
				return (IAdmUserWrapper)objectProvider.GetObject(key);
			}
			catch (DirectoryObjectNotFoundException)
			{
				// If the SID lookup also fails, the error is reported as no access to read one's
				// own account, with a localized message.
				throw new UnauthorizedAccessException(resourceProvider.GetString("Common.ErrorNotAllowedReadOwnAccount"));
			}
		}
	}
}
