/*
 * Decides which object types may be created. The allowedAllTypes flag admits every type; otherwise
 * only names added through AddAllowedType count, compared case-insensitively.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Settings;

public class ConfigurationRestrictorCreateOperation : ConfigurationRestrictorOperation, IConfigurationRestrictorCreateOperation
{
    private readonly bool allowedAllTypes;
    private readonly HashSet<string> allowedObjectTypes = new(StringComparer.OrdinalIgnoreCase);

    public ConfigurationRestrictorCreateOperation()
    {
    }

    public ConfigurationRestrictorCreateOperation(bool isAllowed, bool allowedAllTypes) : base(isAllowed)
    {
        this.allowedAllTypes = allowedAllTypes;
    }

    public bool IsAllowedFor(string objectType)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(objectType);
        var res = allowedAllTypes || allowedObjectTypes.Contains(objectType);
        // An inetOrgPerson that isn't listed itself is admitted when "user" is. For example, with
        // only "user" added, IsAllowedFor("InetOrgPerson") returns true.
        if (!res && objectType.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase))
            res = allowedObjectTypes.Contains("user");
        return res;
    }

    internal void AddAllowedType(string objectType)
    {
        SetIsAllowed();
        allowedObjectTypes.Add(objectType);
    }
}
