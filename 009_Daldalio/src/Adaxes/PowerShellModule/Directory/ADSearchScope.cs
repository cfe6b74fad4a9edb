namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Describes the search scope of an Active Directory search.
/// </summary>
public enum ADSearchScope
{
    /// <summary>
    /// Indicates a search of the base object only.
    /// </summary>
    Base = 0,

    /// <summary>
    /// Indicates a search of the immediate child objects of the base object, but does not
    /// include the base object.
    /// </summary>
    OneLevel = 1,

    /// <summary>
    /// Indicates a search of the base object and all its descendents.
    /// </summary>
    Subtree = 2,
}
