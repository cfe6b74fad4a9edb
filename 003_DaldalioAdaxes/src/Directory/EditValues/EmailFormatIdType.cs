namespace Daldalio.Adaxes.Directory.EditValues
{
    /// <summary>
    /// Where the domain part offered for an email address comes from.
    /// </summary>
    public enum EmailFormatIdType
    {
        DefaultSuffix = 0,
        Username,
        Microsoft365,
    }
}
