namespace Daldalio.Adaxes.Web.Core.Localization;

/// <summary>
/// A resource string key held by a typed field, so a key is named once and read as
/// <see cref="Key"/>.
/// </summary>
public sealed class StringKey
{
    public StringKey(string key)
    {
        Key = key;
    }

    public string Key { get; }

    public override string ToString() => Key;
}
