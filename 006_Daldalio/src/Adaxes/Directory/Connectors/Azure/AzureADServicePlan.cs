/*
 * Immutable record of one service plan: its ID, name and whether it is enabled.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADServicePlan
{
    public Guid Id { get; }

    public string Name { get; }

    public bool Enabled { get; }

    public AzureADServicePlan(Guid id, string name, bool enabled)
    {
        Id = id;
        Name = name;
        Enabled = enabled;
    }
}
