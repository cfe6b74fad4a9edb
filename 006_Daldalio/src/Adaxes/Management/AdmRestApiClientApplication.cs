/*
 * Maps a directory object of type "adm-RestApiClientApp" onto the client-app base class and adds
 * JSON export and import of its REST API configuration. Both JSON methods hand the object itself
 * to WebInterfaceCommonConfigHelper, which does the actual conversion; a separate pipelined
 * wrapper is created on demand for pipelined operations.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// .NET object mapping of "adm-RestApiClientApp" Adsi Object.
    /// </summary>
    [DirectoryObjectType("adm-RestApiClientApp")]
    public class AdmRestApiClientApplication : AdmClientApp, IAdmRestApiConfiguration, IAdmConfigObjectJson
    {
        #region Constructors

        /// <summary>
        /// Creates an instance not yet tied to a search result; the base class supplies all
        /// initialisation.
        /// </summary>
        public AdmRestApiClientApplication()
            : base() { }

        /// <summary>
        /// Builds the object from type metadata plus a directory search entry, as the base class
        /// does for every mapped object type.
        /// </summary>
        public AdmRestApiClientApplication(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry) { }

        #endregion

        #region Instance methods (IAdmConfigObjectJson)

        public string ToJson(string paramsJsonArg)
        {
            // The helper receives this non-pipelined instance, so the configuration is read from
            // it, and the params JSON shapes the output.
            return WebInterfaceCommonConfigHelper.RestApiConfigToJson(this, paramsJsonArg);
        }

        public void FromJson(string paramsJsonArg, string dataJsonArg)
        {
            // Only the data JSON reaches the helper; the params argument is part of the
            // IAdmConfigObjectJson signature and is not forwarded.
            WebInterfaceCommonConfigHelper.RestApiConfigFromJson(this, dataJsonArg);
        }
        #endregion

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            // Wraps this instance so pipelined calls operate on the same REST API client
            // application object.
            return new AdmRestApiClientApplicationPipelined(this);
        }
    }
}
