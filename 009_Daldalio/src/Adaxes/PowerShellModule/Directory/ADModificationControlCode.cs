namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Defines the manner in which a AD list of values is changed. <see cref="ADModificationControlCode.Update"/> replaces all existing
/// values with the new ones, <see cref="ADModificationControlCode.Add"/> appends the new values to the existing list, and
/// <see cref="ADModificationControlCode.Delete"/> removes all specified values from the existing list.
/// </summary>
public enum ADModificationControlCode
{
    /// <summary>
    /// Replaces all existing values with the new ones.
    /// </summary>
    Update,

    /// <summary>
    /// Appends the new values to the existing ones.
    /// </summary>
    Add,

    /// <summary>
    /// Removes all specified values from the existing list.
    /// </summary>
    Delete
}
