namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// The left operand of a <see cref="BinarySearchFilterNode"/>: a directory attribute or a
/// property of the module's objects.
/// </summary>
class PropertySearchFilterNode : SearchFilterNode
{
    public PropertySearchFilterNode(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public override string BuildLdapFilter(BuildLdapFilterContext context)
    {
        return Name;
    }
}
