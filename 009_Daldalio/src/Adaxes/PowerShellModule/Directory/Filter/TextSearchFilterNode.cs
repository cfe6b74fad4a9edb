using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// A value operand given as text. Special characters are always escaped; "*" only where
/// <paramref name="escapeAsterisk"/> is set, so a Like pattern keeps its wildcards.
/// </summary>
class TextSearchFilterNode : SearchFilterNode
{
    private readonly bool escapeAsterisk;

    public TextSearchFilterNode(string text, bool escapeAsterisk)
    {
        Text = text;
        this.escapeAsterisk = escapeAsterisk;
    }

    public string Text { get; }

    public override string BuildLdapFilter(BuildLdapFilterContext context)
    {
        return Transform.EscapeLdapFilterValue(Text, !escapeAsterisk);
    }
}
