/*
 * Serves the read-only octet-string property tokenGroups. The connector is asked for the token
 * groups of the target's path, and the binary form of each group is stored as one value.
 */
using System.Linq;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal class TokenGroupsPropertyHandler : SingleCustomPropertyHandler
    {
        public TokenGroupsPropertyHandler()
            : base("tokenGroups", true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
        {
        }

        protected override object[] FetchPropertyValues(ReadPropertiesContext context)
        {
            var objectPath = context.TargetObject.ObjectInfo.Path;
            var tokenGroups = context.TargetObject.CallConnectorMethod(
                (connector, connectorContext) => 
                    connector.GetTokenGroups(objectPath, connectorContext));
            // Null and empty results both return null, so the stored entry has no values.
            if (tokenGroups == null || tokenGroups.Length == 0)
            {
                return null;
            }

            return tokenGroups.Select(value => (object)value.GetBinaryForm()).ToArray();
        }
    }
}
