namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Formats of extended distinguished names.
    /// </summary>
    public enum AdmExtendedDN
    {
        HexString = 0,
        /// <summary>
        /// None is -1, not zero, so a default-initialized value means HexString.
        /// </summary>
        None = -1,
        Standard = 1,
    }
}
