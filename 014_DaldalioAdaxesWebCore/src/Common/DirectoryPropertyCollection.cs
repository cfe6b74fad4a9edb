/*
 * A case-insensitive map from directory property names to arrays of values, with helpers that
 * store a single value and read back the first one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common;

public class DirectoryPropertyCollection : Dictionary<string, object[]>
{
    public DirectoryPropertyCollection() : base(StringComparer.OrdinalIgnoreCase)
    {
    }

    public void SetValue(string propertyName, object value)
    {
        ArgumentException.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

        if (value == null)
        {
            // A null value is stored as an empty array and the key is not removed, so the key
            // stays present but TryGetFirstValue returns false for it.
            this[propertyName] = Array.Empty<object>();
            return;
        }

        this[propertyName] = new[] { value };
    }

    public bool TryGetFirstValue<T>(string propertyName, out T value)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

        if (!TryGetValue(propertyName, out var values) || values == null || values.Length == 0)
        {
            value = default;
            return false;
        }

        value = (T)values[0];
        return true;
    }
}
