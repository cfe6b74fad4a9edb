/*
 * Directory object of type adm-WebUICommonSignInConfiguration that holds the web interface's
 * common sign-in settings. Reading and writing those settings goes through
 * WebInterfaceCommonConfigHelper as JSON, and the object refuses deletion.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Management.WebInterface
{
    [DirectoryObjectType("adm-WebUICommonSignInConfiguration")]
    public class AdmCommonSignInConfiguration : AdmContainer, IAdmCommonSignInConfiguration
    {
        public AdmCommonSignInConfiguration() { }

        public AdmCommonSignInConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry) { }

        #region Public Methods

        // IAdmCommonSignInConfiguration interface
        public string ToJson(string paramsJsonArg)
        {
            // Serialization into JSON is delegated entirely to the helper, which receives this
            // object and the parameter JSON.
            return WebInterfaceCommonConfigHelper.CommonSignInConfigToJson(this, paramsJsonArg);
        }

        // IAdmCommonSignInConfiguration interface
        public void FromJson(string paramsJsonArg, string dataJsonArg)
        {
            // Only the data JSON is handed to the helper, which applies it to this object.
            WebInterfaceCommonConfigHelper.CommonSignInConfigFromJson(this, dataJsonArg);
        }

        #endregion

        #region Overrides

        public override Daldalio.Adaxes.Adsi.AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return AdmCommonSignInConfiguration.objectTypeInfo;
            }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmCommonSignInConfigurationPipelined(this);
        }

        protected override void DeleteEntry(bool deleteSubtree)
        {
            // Any delete request fails with UnwillingToPerformException, so the configuration
            // object always stays in the directory.
            throw new UnwillingToPerformException(Strings.ErrorObjectCannotBeDeleted);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Shared by all instances; it links this type to its pipelined class and its COM
        /// interface.
        /// </summary>
        private static readonly Daldalio.Adaxes.Adsi.AdmObjectTypeInfo objectTypeInfo = new Daldalio.Adaxes.Adsi.AdmObjectTypeInfo(
            typeof(AdmCommonSignInConfigurationPipelined),
            typeof(IAdmCommonSignInConfiguration));

        #endregion
    }
}
