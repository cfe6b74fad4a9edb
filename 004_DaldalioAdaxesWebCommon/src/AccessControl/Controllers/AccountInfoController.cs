/*
 * Returns a snapshot of the signed-in user for the web interface, reachable only when the active
 * configuration is of the Requests or Users type. GetAccountInfo copies identity fields from the
 * authenticated-user provider. For accounts of a managed domain it loads the directory object by
 * DN, falls back to a SID lookup, and converts the object to a DTO to get its display name.
 * Not-found lookups become a localized warning instead of an error, and accounts outside managed
 * domains always get a warning naming their domain.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    /// <summary>
    /// Response shape of GetAccountInfo; Warning stays null unless the directory object is not
    /// found or the account is outside managed domains.
    /// </summary>
    public class AccountInfoData
    {
        public Daldalio.Adaxes.Adsi.Sid ObjectSid { get; set; }

        public string ObjectDN { get; set; }

        public Guid? ObjectGuid { get; set; }

        public string Username { get; set; }

        public string DomainName { get; set; }

        public bool IsFromManagedDomain { get; set; }

        public bool IsServiceAdministrator { get; set; }

        public string DisplayName { get; set; }

        public bool CanReadOwnObject { get; set; }

        public string Warning { get; set; }
    }

    /// <summary>
    /// Provides API to retrieve information about the currently logged on user.
    /// </summary>
    [AdmAuthorize]
    [ConfigurationTypeRestrictFilter(new[] { WebInterfaceConfigurationType.Requests, WebInterfaceConfigurationType.Users })]
    public class AccountInfoController : ApiController
    {
        private readonly IDirectoryObjectProvider admObjectProvider;
        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
        private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory;
        private readonly IResourceProvider resourceProvider;

        /// <summary>
        /// Initializes a new instance of the controller.
        /// </summary>
        public AccountInfoController(
            IDirectoryObjectProvider admObjectProvider,
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory,
            IResourceProvider resourceProvider)
        {
            if (admObjectProvider == null)
            {
                throw new ArgumentNullException("admObjectProvider");
            }
            if (authUserInfoProvider == null)
            {
                throw new ArgumentNullException("authUserInfoProvider");
            }
            if (createDirectoryObjectParamsFactory == null)
            {
                throw new ArgumentNullException("createDirectoryObjectParamsFactory");
            }
            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }

            this.admObjectProvider = admObjectProvider;
            this.authUserInfoProvider = authUserInfoProvider;
            this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
            this.resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Retrieves information about the currently logged on user.
        /// </summary>
        [HttpGet]
        public async Task<AccountInfoData> GetAccountInfo()
        {
            var result = new AccountInfoData();

            var accountInfo = authUserInfoProvider.GetAuthUserInfo();

            result.ObjectSid = accountInfo.ObjectSid;
            result.ObjectDN = accountInfo.ObjectDN;
            result.ObjectGuid = accountInfo.ObjectGuid;
            result.Username = accountInfo.Username;
            result.DomainName = accountInfo.DomainName;
            result.IsFromManagedDomain = accountInfo.IsFromManagedDomain;
            result.IsServiceAdministrator = accountInfo.IsServiceAdministrator;
            // Username is the fallback display name; it is replaced only after the directory
            // object has been read and converted.
            result.DisplayName = accountInfo.Username;
            // Becomes true only at the end of the successful lookup path, so any not-found failure
            // leaves it false.
            result.CanReadOwnObject = false;            

            if (accountInfo.IsFromManagedDomain)
            {
                // The DN reported at sign-in is tried first; a not-found result from this lookup
                // is swallowed below so that the SID lookup can run.
                DirectoryObjectKey key = new DNDirectoryObjectKey(accountInfo.ObjectDN);
                // Only DirectoryObjectNotFoundException is handled here; any other exception from
                // the provider or the DTO conversion propagates to the caller.
                try
                {
                    IDirectoryObject admUser;
                    try
                    {
                        admUser = await admObjectProvider.GetObjectAsync(key);
                    }
                    catch (DirectoryObjectNotFoundException)
                    {
                        admUser = null;
                    }

                    if (admUser == null)
                    {
                        // This SID lookup is not wrapped, so a not-found result goes to the outer
                        // handler. On success the response DN is replaced with the object's
                        // current DN, so the returned ObjectDN can differ from
                        // accountInfo.ObjectDN.
                        key = new SidDirectoryObjectKey(accountInfo.ObjectSid);
                        admUser = await admObjectProvider.GetObjectAsync(key);
                        result.ObjectDN = admUser.GetObjectDN();
                    }

                    var parameters = createDirectoryObjectParamsFactory(null, FetchDirectoryObjectThumbnailMode.Default);
                    var userDto = await admUser.ToDtoAsync(parameters);

                    result.DisplayName = userDto.DisplayName;
                    result.CanReadOwnObject = true;
                }
                catch (DirectoryObjectNotFoundException)
                {
                    // Reached when the SID lookup or the DTO conversion throws not-found. The
                    // identity fields keep their accountInfo values, DisplayName stays the
                    // username and CanReadOwnObject stays false.
                    result.Warning = resourceProvider.GetString("Directory.InvisibleUserWarningMessage_Srv");
                }
            }
            else
            {
                // The localized template is filled with the account's domain name as its single
                // format argument, using the current culture.
                result.Warning = string.Format(
                    CultureInfo.CurrentCulture,
                    resourceProvider.GetString("Directory.GuestAdminInfoTempltate_Srv"),
                    accountInfo.DomainName);
            }

            return result;
        }
    }
}
