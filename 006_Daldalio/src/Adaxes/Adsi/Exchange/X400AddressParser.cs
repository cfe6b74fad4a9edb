#region Using directives

using System;
using System.Collections.Generic;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange;

/// <summary>
/// Splits an X.400 address as Exchange writes it ("c=US;a= ;p=Org;o=Exchange;s=Smith;g=John;")
/// into its attribute parts. A part is an attribute type and a value joined by '='; parts are
/// separated by ';' and a trailing separator is allowed.
/// </summary>
internal static class X400AddressParser
{
    private const char PartSeparator = ';';
    private const char ValueSeparator = '=';

    /// <summary>
    /// Returns false when the address is empty or a part has no attribute type or no '='.
    /// </summary>
    public static bool TryParse(string? x400Address, out IList<string> parts)
    {
        parts = new List<string>();
        if (string.IsNullOrWhiteSpace(x400Address))
        {
            return false;
        }

        string[] items = x400Address!.Split(PartSeparator);
        for (int i = 0; i < items.Length; i++)
        {
            string item = items[i];
            if (item.Length == 0 && i == items.Length - 1)
            {
                // The trailing separator.
                break;
            }

            int separatorIndex = item.IndexOf(ValueSeparator);
            if (separatorIndex <= 0 || item.Substring(0, separatorIndex).Trim().Length == 0)
            {
                parts.Clear();
                return false;
            }

            parts.Add(item);
        }

        return parts.Count > 0;
    }
}
