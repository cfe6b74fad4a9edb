namespace Daldalio.Adaxes.Utils.Mime.Mcdf
{
    /// <summary>
    /// Represents entry type of an MCDF file.
    /// </summary>
    public enum McdfEntryType
    {
        /// <summary>
        /// Unknown entry type.
        /// </summary>
        Unknown     = 0,

        /// <summary>
        /// Storage entry.
        /// </summary>
        Storage     = 1,

        /// <summary>
        /// Stream entry.
        /// </summary>
        Stream      = 2,

        /// <summary>
        /// Root storage entry.
        /// </summary>
        RootStorage = 5
    }

    /// <summary>
    /// Represents type of an MCDF sector.
    /// </summary>
    public enum McdfSectorType
    {
        /// <summary>
        /// Normal sector.
        /// </summary>
        Normal,
        /// <summary>
        /// Mini sector.
        /// </summary>
        Mini,
        /// <summary>
        /// FAT sector.
        /// </summary>
        Fat,
        /// <summary>
        /// DiFAT sector.
        /// </summary>
        DiFat,
        /// <summary>
        /// RangeLockSector sector.
        /// </summary>
        RangeLockSector,
        /// <summary>
        /// Directory sector.
        /// </summary>
        Directory
    }
}
