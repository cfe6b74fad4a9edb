/*
 * Pipelined counterpart of AdmRestApiClientApplication, built around a non-pipelined instance
 * passed to the base constructor. It offers the same JSON export and import, but hands the
 * pipelined object itself to WebInterfaceCommonConfigHelper, so configuration is read and written
 * through the pipelined path.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Pipelined Adsi Object.
    /// </summary>
    public class AdmRestApiClientApplicationPipelined : AdmClientAppPipelined, IAdmRestApiConfiguration, IAdmConfigObjectJson
    {
        /// <summary>
        /// The wrapped non-pipelined object is owned and used by the AdmClientAppPipelined base.
        /// </summary>
        public AdmRestApiClientApplicationPipelined(AdmRestApiClientApplication nonPipelinedObject)
            : base(nonPipelinedObject) { }

        #region Instance methods (IAdmConfigObjectJson)

        public string ToJson(string paramsJsonArg)
        {
            return WebInterfaceCommonConfigHelper.RestApiConfigToJson(this, paramsJsonArg);
        }

        public void FromJson(string paramsJsonArg, string dataJsonArg)
        {
            // As in the non-pipelined class, only dataJsonArg is passed on; paramsJsonArg is
            // accepted but not used.
            WebInterfaceCommonConfigHelper.RestApiConfigFromJson(this, dataJsonArg);
        }
        #endregion

    }
}
