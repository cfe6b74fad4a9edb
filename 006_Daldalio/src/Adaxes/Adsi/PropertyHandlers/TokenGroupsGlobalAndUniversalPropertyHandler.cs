/*
 * Serves the read-only octet-string property tokenGroupsGlobalAndUniversal. On request, the
 * connector's GetTokenGroupsGlobalAndUniversal is called with the target's path, and the binary
 * form of each returned value becomes one property value.
 */
using System.Linq;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal class TokenGroupsGlobalAndUniversalPropertyHandler : SingleCustomPropertyHandler
    {
        public TokenGroupsGlobalAndUniversalPropertyHandler()
            : base("tokenGroupsGlobalAndUniversal", true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
        {
        }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            var objectPath = context.TargetObject.ObjectInfo.Path;
            var tokenGroupsGlobalAndUniversal = context.TargetObject.CallConnectorMethod(
                (connector, connectorContext) => connector.GetTokenGroupsGlobalAndUniversal(objectPath, connectorContext));
            // Null or empty results return null, which the base stores as an entry without values.
            // Any attempt to write this property throws as read-only.
            if (tokenGroupsGlobalAndUniversal == null || tokenGroupsGlobalAndUniversal.Length == 0)
            {
                return null;
            }

            return tokenGroupsGlobalAndUniversal.Select(value => (object)value.GetBinaryForm()).ToArray();
        }
    }
}
