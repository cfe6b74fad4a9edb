/*
 * Keeps the set of mailbox conversion types that are permitted, and marks the operation allowed
 * once the set holds any type. Duplicate types collapse in the set.
 */
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Settings;

public class ConfigurationRestrictorConvertMailboxOperation : ConfigurationRestrictorOperation, IConfigurationRestrictorConvertMailboxOperation
{
    private readonly HashSet<ConvertMailboxType> allowedTypes = [];

    public ConvertMailboxType[] GetAllowedTypes() => allowedTypes.ToArray();

    public void AddAllowedTypes(IEnumerable<ConvertMailboxType> types)
    {
        ExceptionHelper.ThrowIfNull(types);

        allowedTypes.UnionWith(types);

        // Adding an empty sequence to an empty set leaves the allowed flag unchanged.
        if (allowedTypes.Count > 0)
            SetIsAllowed();
    }

    public bool IsAllowedType(ConvertMailboxType type) => allowedTypes.Contains(type);
}
