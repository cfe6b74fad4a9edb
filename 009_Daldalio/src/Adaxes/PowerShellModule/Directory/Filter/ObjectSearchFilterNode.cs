using System;
using System.Globalization;
using System.Security.Principal;
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// A value operand given as an object: binary values (byte arrays, GUIDs, SIDs) are written as
/// escaped bytes, booleans as TRUE/FALSE, enumerations as numbers, and everything else as
/// invariant text, escaped like a <see cref="TextSearchFilterNode"/>.
/// </summary>
class ObjectSearchFilterNode : SearchFilterNode
{
    private readonly bool escapeAsterisk;

    public ObjectSearchFilterNode(object value, bool escapeAsterisk)
    {
        Value = value;
        this.escapeAsterisk = escapeAsterisk;
    }

    public object Value { get; }

    public override string BuildLdapFilter(BuildLdapFilterContext context)
    {
        switch (Value)
        {
            case null:
                return string.Empty;
            case byte[] bytes:
                return EscapeBytes(bytes);
            case Guid guid:
                return EscapeBytes(guid.ToByteArray());
            case SecurityIdentifier sid:
                var sidBytes = new byte[sid.BinaryLength];
                sid.GetBinaryForm(sidBytes, 0);
                return EscapeBytes(sidBytes);
            case bool flag:
                return flag ? "TRUE" : "FALSE";
            case Enum enumValue:
                return Convert.ToInt64(enumValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        string text = Value is IConvertible convertible
            ? convertible.ToString(CultureInfo.InvariantCulture)
            : Value.ToString();
        return Transform.EscapeLdapFilterValue(text, !escapeAsterisk);
    }

    private static string EscapeBytes(byte[] bytes)
    {
        var result = new StringBuilder(bytes.Length * 3);
        foreach (byte b in bytes)
        {
            result.Append('\\').Append(b.ToString("x2", CultureInfo.InvariantCulture));
        }
        return result.ToString();
    }
}
