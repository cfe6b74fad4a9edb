/*
 * Tracks which custom commands, by id, may run. The allowedAll flag given to the constructor
 * admits any id; otherwise the set filled by AddAllowedCustomCommand decides.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Settings;

public class ConfigurationRestrictorCustomCommandOperation : ConfigurationRestrictorOperation, IConfigurationRestrictorCustomCommandOperation
{
    private readonly bool allowedAll;
    private readonly HashSet<Guid> allowedCustomCommandsId = [];

    public ConfigurationRestrictorCustomCommandOperation()
    {
    }

    public ConfigurationRestrictorCustomCommandOperation(bool isAllowed, bool allowedAll) : base(isAllowed)
    {
        this.allowedAll = allowedAll;
    }

    /// <summary>
    /// allowedAll admits every command; otherwise only the explicit id list is consulted.
    /// </summary>
    public bool IsAllowedFor(Guid customCommandId)
    {
        return allowedAll || allowedCustomCommandsId.Contains(customCommandId);
    }

    public Guid[]? GetAllowedCustomCommands()
    {
        // A null result means every command is allowed, not none. Callers must tell it apart from
        // an empty array, which means no ids were added.
        return allowedAll ? null : allowedCustomCommandsId.ToArray();
    }

    public void AddAllowedCustomCommand(Guid customCommandId)
    {
        // Adding a single id also marks the whole operation as allowed.
        SetIsAllowed();

        allowedCustomCommandsId.Add(customCommandId);
    }
}
