namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Types of ADS paths.
    /// </summary>
    public enum AdsPathType
    {
        /// <summary>
        /// Values run contiguously from 0 to 8, and a default value is NamespaceRoot.
        /// </summary>
        NamespaceRoot = 0,
        ServerRoot = 1,
        RootDse = 2,
        Schema = 3,
        Guid = 4,
        WellKnownGuid = 5,
        Sid = 6,
        DN = 7,
        File = 8,
    }
}
