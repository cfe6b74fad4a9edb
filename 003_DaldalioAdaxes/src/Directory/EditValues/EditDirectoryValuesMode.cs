namespace Daldalio.Adaxes.Directory.EditValues
{
    /// <summary>
    /// Whether an edit session fills in the properties of a new object or changes an existing one.
    /// </summary>
    public enum EditDirectoryValuesMode
    {
        CreateObject = 0,
        UpdateObject,
    }
}
