/*
 * Exposes HTTP actions that turn a directory object into a Microsoft 365 account and return its
 * associated tenant or its properties, or validate its services against license modifications.
 * Each action checks its inputs for null, then takes one of two lookups: the existing object found
 * by key, or an unbound child of the given object type made for that key. Both lookups end in
 * GetO365AccountInternal, which casts the object to IM365Account and turns a failed cast into a
 * 400 response.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Callers must pass AdmAuthorize, and the controller is limited to the AdmWebAppLive
    /// configuration type.
    /// </summary>
    [AdmAuthorize, ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.AdmWebAppLive)]
    public class O365AccountController : DirectoryControllerBase
    {
        public O365AccountController(IDirectoryObjectProvider directoryObjectProvider, IConfigurationRestrictor configurationRestrictor)
        : base(directoryObjectProvider, configurationRestrictor) { }

        [HttpGet]
        [ActionName("associatedTenant")]
        public async Task<string> GetAssociatedTenant(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            return (await GetO365Account(directoryObject)).GetAssociatedTenant();
        }

        /// <summary>
        /// Same action name as the overload above; this one is used when objectType is supplied,
        /// and it builds the account from an unbound child of that type.
        /// </summary>
        [HttpGet]
        [ActionName("associatedTenant")]
        public async Task<string> GetAssociatedTenant(DirectoryObjectKey directoryObject, string objectType)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            EnsureThatNotNull(objectType, nameof(objectType));
            return (await GetO365Account(directoryObject, objectType)).GetAssociatedTenant();
        }

        [HttpGet]
        [ActionName("properties")]
        public async Task<M365AccountProperties> GetProperties(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            // The first await resolves the account and the second fetches its properties.
            return await (await GetO365Account(directoryObject)).GetM365AccountPropertiesAsync();
        }

        [HttpGet]
        [ActionName("properties")]
        public async Task<M365AccountProperties> GetProperties(DirectoryObjectKey directoryObject, string objectType)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));
            EnsureThatNotNull(objectType, nameof(objectType));
            return await (await GetO365Account(directoryObject, objectType)).GetM365AccountPropertiesAsync();
        }

        [HttpPost]
        [ActionName("validate")]
        public async Task<string[]> ValidateServices([FromBody] ValidateO365ServicesRequest request)
        {
            EnsureThatNotNull(request, nameof(request));
            // An empty ObjectType counts the same as null and uses the existing object at
            // DirectoryObject.
            IM365Account account = string.IsNullOrEmpty(request.ObjectType)
                ? await GetO365Account(request.DirectoryObject)
                : await GetO365Account(request.DirectoryObject, request.ObjectType);
            return account.ValidateServicesAsync(request.LicenseModifications);
        }

        private async Task<IM365Account> GetO365Account(DirectoryObjectKey key, string objectType)
        {
            return GetO365AccountInternal(await TryToCreateUnboundChild(key, objectType));
        }

        private async Task<IM365Account> GetO365Account(DirectoryObjectKey key)
        {
            return GetO365AccountInternal(await GetDirectoryObjectAsync(key, false));
        }

        private static IM365Account GetO365AccountInternal(IDirectoryObject directoryObject)
        {
            try
            {
                // Objects that cannot act as IM365Account throw
                // InappropriateDirectoryObjectException here.
                return directoryObject.As<IM365Account>();
            }
            catch (InappropriateDirectoryObjectException)
            {
                // Returns HTTP 400 with a localized message instead of letting the cast failure
                // escape as a server error.
                throw new WebApiException(Strings.ErrorTypeNotSupportedO365Account, HttpStatusCode.BadRequest);
            }
        }
    }
}
