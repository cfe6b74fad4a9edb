using System;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// Names a type derived from the marked class, by its name, for the version-based known-type
/// handling of the Web interface configuration DTOs (see <see cref="AdaxesVersionAttribute"/>).
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
internal sealed class KnownTypeAttribute : Attribute
{
    public KnownTypeAttribute(string typeName)
    {
        TypeName = typeName;
    }

    /// <summary>
    /// Gets the name of the derived type.
    /// </summary>
    public string TypeName { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the type is left out of the version-based known-type
    /// handling.
    /// </summary>
    public bool SkipOnAdaxesVersions { get; set; }
}
