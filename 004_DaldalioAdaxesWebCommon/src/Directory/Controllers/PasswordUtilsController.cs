/*
 * Serves password helpers: generating a password, returning a character spell-out map and
 * returning password policy requirements. It holds two object providers, the inherited
 * DirectoryObjectProvider and a separate no-credential provider. Each helper reads the RootDSE
 * from one of them and works through its IPasswordOps view. Requests that name a directory object
 * use the inherited provider, while generation without an object and the spell-out map use the
 * no-credential provider.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    public class PasswordUtilsController : DirectoryControllerBase
    {
        private readonly IDirectoryObjectProvider noCredentialAdmObjectProvider;

        public PasswordUtilsController(
            IDirectoryObjectProvider directoryObjectProvider,
            IHostApplicationRestrictions hostAppRestrictions,
            IDirectoryObjectProvider noCredentialAdmObjectProvider)
            : base(directoryObjectProvider, hostAppRestrictions)
        {
            if (noCredentialAdmObjectProvider == null)
            {
                throw new ArgumentNullException("noCredentialAdmObjectProvider");
            }

            this.noCredentialAdmObjectProvider = noCredentialAdmObjectProvider;
        }

        [HttpPost]
        [AdmAuthorize]
        [ActionName("Generate")]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.EndUser)]
        public async Task<string> Generate([FromBody] GeneratePasswordRequest request)
        {
            // A missing request, or a request without DirectoryObject, takes the no-credential
            // path and generates a password with no target object.
            if (request?.DirectoryObject == null)
            {
                var rootDse = await GetNoCredentialBackendRootDseAsync();

                return rootDse.GeneratePassword(null);
            }

            var passwordOps = await GetBackendRootDseAsync();

            // A fake unbound child key is handled as a new user under the key's DN. The as cast
            // gives null if the key is not a DNDirectoryObjectKey, and that null is passed on as
            // the parent.
            if (IsFakeUnboundChildKey(request.DirectoryObject))
            {
                var parent = request.DirectoryObject as Models.DNDirectoryObjectKey;
                return passwordOps.GeneratePasswordForNewUser(parent);
            }

            // Any other key is first resolved to an existing directory object, and the password is
            // generated for that object.
            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            return passwordOps.GeneratePassword(obj);
        }

        /// <summary>
        /// Has no AdmAuthorize or configuration-type filter here, and reads through the
        /// no-credential provider.
        /// </summary>
        [HttpGet]
        [ActionName("spellOutMap")]
        public async Task<IDictionary<char, string>> GetSpellOutMap()
        {
            var rootDse = await GetNoCredentialBackendRootDseAsync();

            return rootDse.GetSpellOutMap();
        }

        /// <summary>
        /// Has no ActionName attribute, so Web API routes it by its method name.
        /// </summary>
        [HttpPost]
        [AdmAuthorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.EndUser)]
        public async Task<string> GetPolicy([FromBody] GetPasswordPolicyRequest request)
        {
            // Unlike Generate, a null request is rejected here rather than falling back to a
            // default.
            EnsureThatNotNull(request, "request");

            var passwordOps = await GetBackendRootDseAsync();

            if (IsFakeUnboundChildKey(request.DirectoryObject))
            {
                // A direct cast is used here, so a fake unbound key of another type throws
                // InvalidCastException instead of passing null.
                var key = (Models.DNDirectoryObjectKey)request.DirectoryObject;

                return passwordOps.GetPasswordPolicyRequirementsForNewUser(key);
            }
            else
            {
                var obj = await GetDirectoryObjectAsync(request.DirectoryObject, false);

                return passwordOps.GetPasswordPolicyRequirementsForUser(obj);
            }
        }

        /// <summary>
        /// Uses the inherited DirectoryObjectProvider, unlike GetNoCredentialBackendRootDseAsync
        /// below.
        /// </summary>
        private async Task<IPasswordOps> GetBackendRootDseAsync()
        {
            var objectProvider = DirectoryObjectProvider;
            var rootDse = await objectProvider.GetWellKnownObjectAsync(Models.WellKnownDirectoryObject.RootDSE);

            return rootDse.As<IPasswordOps>();
        }

        private async Task<IPasswordOps> GetNoCredentialBackendRootDseAsync()
        {
            var rootDse = await noCredentialAdmObjectProvider.GetWellKnownObjectAsync(Models.WellKnownDirectoryObject.RootDSE);

            return rootDse.As<IPasswordOps>();
        }
    }
}
