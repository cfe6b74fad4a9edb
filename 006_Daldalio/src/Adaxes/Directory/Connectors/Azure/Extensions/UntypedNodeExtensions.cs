/*
 * Converts Kiota untyped JSON nodes into typed values through TryGetValue overloads. Each overload
 * returns false when the node has the wrong shape. The nullable and list overloads accept
 * UntypedNull and succeed with a null result. List overloads go through TryGetListValue, which
 * runs an item extractor on each array element and fails the whole list if any element fails. A
 * relationship value needs an id key read as a string, and its optional @removed object is parsed
 * by the AzureADRemovedInfo overload.
 */
using Microsoft.Kiota.Abstractions.Serialization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Connectors.Azure.Models;
using System.Globalization;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;

internal static class UntypedNodeExtensions
{
    /// <summary>
    /// The signature matches the out-parameter TryGetValue overloads, so they can be passed as
    /// method groups.
    /// </summary>
    private delegate bool ValueExtractor<T>(UntypedNode node, out T result);

    /// <summary>
    /// In this non-nullable overload, UntypedNull is a failure and not a null value.
    /// </summary>
    public static bool TryGetValue(this UntypedNode node, out bool result)
    {
        if (node is UntypedBoolean untypedBool)
        {
            result = untypedBool.GetValue();
            return true;
        }

        result = false;
        return false;
    }

    public static bool TryGetValue(this UntypedNode node, out bool? result)
    {
        result = null;
        if (node is UntypedNull)
        {
            return true;
        }

        if (!node.TryGetValue(out bool value))
        {
            return false;
        }

        result = value;
        return true;
    }

    /// <summary>
    /// A null node succeeds with null, so a string list read through this overload can hold null
    /// items, for example ["a", null].
    /// </summary>
    public static bool TryGetValue(this UntypedNode node, out string? result)
    {
        if (node is UntypedNull)
        {
            result = null;
            return true;
        }

        if (node is UntypedString untypedString)
        {
            result = untypedString.GetValue();
            return true;
        }

        result = null;
        return false;
    }

    public static bool TryGetValue(this UntypedNode node, out List<string>? result)
    {
        // The delegate type picks the string? overload from the TryGetValue method group.
        return node.TryGetListValue<string>(TryGetValue, out result);
    }

    public static bool TryGetValue(this UntypedNode node, out DateTimeOffset result)
    {
        // A non-string node or a string that fails invariant-culture parsing gives false.
        if (node is UntypedString untypedString
            && DateTimeOffset.TryParse(untypedString.GetValue(), CultureInfo.InvariantCulture, out DateTimeOffset value))
        {
            result = value;
            return true;
        }

        result = default;
        return false;
    }

    public static bool TryGetValue(this UntypedNode node, out DateTimeOffset? result)
    {
        result = null;
        if (node is UntypedNull)
        {
            return true;
        }

        if (!node.TryGetValue(out DateTimeOffset value))
        {
            return false;
        }

        result = value;
        return true;
    }

    public static bool TryGetValue(this UntypedNode node, out AzureADRelationshipValue? result)
    {
        result = null;
        if (node is UntypedNull)
        {
            return true;
        }

        if (node is not UntypedObject untypedObject)
        {
            return false;
        }

        IDictionary<string, UntypedNode> value = untypedObject.GetValue();
        // A missing id key fails the value. An id node that is JSON null still passes, so Id can
        // end up null.
        if (!value.TryGetValue(AzureADRelationshipValue.IdName, out UntypedNode? idNode)
            || !idNode.TryGetValue(out string? id))
        {
            return false;
        }

        AzureADRemovedInfo? removed = null;
        // An absent @removed key leaves Removed null, but a key that is present and malformed
        // fails the whole relationship value.
        if (value.TryGetValue(AzureADRelationshipValue.RemovedName, out UntypedNode? removedInfo)
            && !removedInfo.TryGetValue(out removed))
        {
            return false;
        }

        result = new() { Id = id, Removed = removed };

        return true;
    }

    public static bool TryGetValue(this UntypedNode node, out List<AzureADRelationshipValue>? result)
    {
        return node.TryGetListValue<AzureADRelationshipValue>(TryGetValue, out result);
    }

    public static bool TryGetValue(this UntypedNode node, out AzureADRemovedInfo? result)
    {
        result = null;
        if (node is UntypedNull)
        {
            return true;
        }

        if (node is not UntypedObject untypedObject)
        {
            return false;
        }

        IDictionary<string, UntypedNode> value = untypedObject.GetValue();
        // The reason key must be present, but its value may be JSON null.
        if (!value.TryGetValue(AzureADRemovedInfo.ReasonName, out UntypedNode? reasonNode)
            || !reasonNode.TryGetValue(out string? reason))
        {
            return false;
        }

        result = new() { Reason = reason };

        return true;
    }

    private static bool TryGetListValue<T>(this UntypedNode node, ValueExtractor<T> itemExtractor, out List<T>? result)
    {
        result = null;
        if (node is UntypedNull)
        {
            return true;
        }

        if (node is not UntypedArray array)
        {
            return false;
        }

        // An empty array gives an empty list, not null.
        result = [];
        foreach (UntypedNode item in array.GetValue())
        {
            if (!itemExtractor(item, out T? itemResult))
            {
                // The list is reset to null so a caller never gets a partially filled list.
                result = null;
                return false;
            }

            result.Add(itemResult);
        }

        return true;
    }
}
