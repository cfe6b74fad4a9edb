/*
 * Serves a POST that builds a vCard for one directory object and returns a relative link to it
 * rather than the card itself. The request is checked for null and against the ExportVCard
 * restriction, and the object is loaded through the base controller. The card text is then encoded
 * as UTF-8 and stored as a public blob. The link is generated from the blob id for the route named
 * "BlobsController.GetBlob", with inline display requested. Failures while building or storing the
 * card come back as a failed OperationResult instead of an exception.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.Binary.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Handles /api/directoryObjects/exportVCard operations.
    /// </summary>
    [Route("api/directoryObjects/exportVCard")]
    public class ExportVCardController : DirectoryObjectOperationsController
    {
        /// <summary>
        /// Holds the exported card bytes; the id returned by AddPublic is what the generated link
        /// points to.
        /// </summary>
        private readonly IBlobStorage blobStorage;
        /// <summary>
        /// Per-request state; only its ActiveConfiguration is read here, to choose which property
        /// supplies the user image.
        /// </summary>
        private readonly AppHttpRequestState requestState;
        /// <summary>
        /// Builds the download path from a route name, so the link follows that route's template.
        /// </summary>
        private readonly LinkGenerator linkGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportVCardController"/> class.
        /// </summary>
        /// <param name="directoryObjectProvider">The directory object provider.</param>
        /// <param name="configurationRestrictor">The configuration restrictor.</param>
        /// <param name="operationExecutor">TThe directory operation executor.</param>
        /// <param name="blobStorage">The blob storage</param>
        /// <param name="requestState"><see cref="AppHttpRequestState" /> instance.</param>
        /// <param name="linkGenerator">The link generator.</param>
        public ExportVCardController(IDirectoryObjectProvider directoryObjectProvider,
                                     IAppConfigurationRestrictor configurationRestrictor,
                                     IDirectoryOperationExecutor operationExecutor,
                                     IBlobStorage blobStorage,
                                     AppHttpRequestState requestState,
                                     LinkGenerator linkGenerator)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            this.blobStorage = blobStorage;
            this.requestState = requestState;
            this.linkGenerator = linkGenerator;
        }

        /// <summary>
        /// Exports vCard for the directory object.
        /// </summary>
        /// <param name="request">The vCard export request.</param>
        /// <returns>Operation result.</returns>
        [HttpPost]
        public async Task<OperationResult> ExportVCard([FromBody] ExportVCardRequest request)
        {
            // These checks and the object lookup below sit outside the try block, so their
            // exceptions propagate to the caller instead of being turned into an OperationResult.
            EnsureThatNotNull(request, nameof(request));
            EnsureOperationIsAllowed(ConfigurationRestrictor.ExportVCard);

            IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject).ConfigureAwait(true);
            try
            {
                // Fallback image property, used whenever the configuration does not switch on a
                // custom one.
                const string defaultPropertyFotUserImage = "thumbnailPhoto";
                // If a custom user image property is enabled, it is used instead of the default one
                string propertyForUserImage = defaultPropertyFotUserImage;
                // The custom property replaces the default only if all of the following hold: the
                // active configuration is a WebInterfaceConfiguration, UserImages is set, and
                // CustomPropertyEnabled is non-null and true. For example, CustomPropertyEnabled
                // null or false keeps "thumbnailPhoto".
                if ((requestState.ActiveConfiguration is WebInterfaceConfiguration webInterfaceConfig)
                    && (webInterfaceConfig.UserImages is not null))
                {
                    if (webInterfaceConfig.UserImages.CustomPropertyEnabled is not null)
                    {
                        if (webInterfaceConfig.UserImages.CustomPropertyEnabled.Value)
                        {
                            // The configured property name is used exactly as stored.
                            propertyForUserImage = webInterfaceConfig.UserImages.CustomProperty;
                        }
                    }
                }
                // The card is built from the loaded object plus the chosen image property name.
                VCard vCard = new(directoryObject, propertyForUserImage);
                string vCardStr = vCard.ToString();
                // The blob holds bytes, so the card string is encoded as UTF-8 before storing.
                var blobData = Encoding.UTF8.GetBytes(vCardStr);
                var dataId = this.blobStorage.AddPublic(blobData);
                // ExtraData carries the relative path; the GetBlobRequest supplies the blob id and
                // AsInline = true as route values.
                return new OperationResult
                {
                    ExtraData = linkGenerator.GetRelativePathByName("BlobsController.GetBlob",
                                                                    new GetBlobRequest { Id = dataId, AsInline = true })
                };
            }
            catch (Exception e)
            {
                // Any exception from building, encoding, storing or link generation becomes an
                // OperationResult built from that exception.
                return new OperationResult(e);
            }
        }
    }
}
