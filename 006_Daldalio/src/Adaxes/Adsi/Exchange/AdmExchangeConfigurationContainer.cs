/*
 * Wraps a directory object tagged with the msExchConfigurationContainer type as a non-pipelined
 * container that can list the Exchange organizations below it. The listing is delegated to
 * AdmExchangeHelper, which searches beneath this object's own path. CreatePipelinedObject pairs
 * the object with AdmExchangeConfigurationContainerPipelined, the same type recorded in the static
 * type info.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using Daldalio.Adaxes.Adsi.Metadata;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;

    [DirectoryObjectType("msExchConfigurationContainer")]
    public class AdmExchangeConfigurationContainer : AdmContainer, IAdmExchangeConfigurationContainer
    {
        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmExchangeConfigurationContainerPipelined), typeof(IAdmExchangeConfigurationContainer));

        public AdmExchangeConfigurationContainer()
        {
        }

        public AdmExchangeConfigurationContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }
        /// <summary>
        /// Finds msExchOrganizationContainer objects under this container, in this object's client
        /// context and pipelined mode.
        /// </summary>
        public IAdmObjects GetExchangeOrganizations()
        {
            return AdmExchangeHelper.GetExchangeOrganizations(this);
        }
        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get
            {
                return objectTypeInfo;
            }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmExchangeConfigurationContainerPipelined(this);
        }
    }
}
