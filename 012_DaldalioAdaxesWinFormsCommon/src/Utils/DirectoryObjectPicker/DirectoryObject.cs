namespace Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker;

/// <summary>
/// A directory object chosen in <see cref="SelectDirectoryObjectDialog"/>.
/// </summary>
public class DirectoryObject
{
    public DirectoryObject(string name, string path, string schemaClassName, string upn)
    {
        Name = name;
        Path = path;
        SchemaClassName = schemaClassName;
        Upn = upn;
    }

    /// <summary>
    /// The object's name as the picker shows it.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// The object's ADsPath.
    /// </summary>
    public string Path { get; }

    /// <summary>
    /// The object's class (user, group, computer...).
    /// </summary>
    public string SchemaClassName { get; }

    /// <summary>
    /// The object's user principal name; empty for objects that have none.
    /// </summary>
    public string Upn { get; }

    /// <summary>
    /// The name to sign in with: the user principal name, or the object's name where it has none.
    /// </summary>
    public string Username
    {
        get { return string.IsNullOrEmpty(Upn) ? Name : Upn; }
    }
}
