using System;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Core
{
    /// <summary>
    /// Authenticated user info provider for those application parts which can obtain
    /// <see cref="AuthenticatedUserAccountInfo"/> not from <see cref="ISessionManager"/>
    /// (for example during processing REST API request with authentication token specified)
    /// </summary>
    public class CrossRequestAuthenticatedUserInfoProvider : AuthenticatedUserInfoProviderBase
    {
        /// <summary>
        /// The info is fixed when the instance is built. Every call returns this same object, with
        /// no lookup through the session manager.
        /// </summary>
        private readonly AuthenticatedUserAccountInfo authUserInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossRequestAuthenticatedUserInfoProvider"/> class.
        /// </summary>
        /// <param name="objectProvider">
        /// The object provider.
        /// </param>
        /// <param name="resourceProvider">
        /// The resource provider.
        /// </param>
        /// <param name="authUserInfo">
        /// The authentication user info.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="authUserInfo"/> is <see langword="null"/>.
        /// </exception>
        public CrossRequestAuthenticatedUserInfoProvider(IAdmObjectProvider objectProvider, IResourceProvider resourceProvider, AuthenticatedUserAccountInfo authUserInfo)
            : base(objectProvider, resourceProvider)
        {
            // Null is rejected here, so GetAuthUserInfo never returns null.
            if (authUserInfo == null)
                throw new ArgumentNullException("authUserInfo");

            this.authUserInfo = authUserInfo;
        }

        /// <summary>
        /// Gets <see cref="AuthenticatedUserAccountInfo"/> object with some account information.
        /// </summary>
        /// <returns>
        /// A <see cref="AuthenticatedUserAccountInfo" />.
        /// </returns>
        public override AuthenticatedUserAccountInfo GetAuthUserInfo()
	    {
            // The same instance is returned each time, so changes made by a caller stay for the
            // lifetime of this provider.
            return authUserInfo;
	    }
    }
}
