namespace Daldalio.Adaxes.Utils {

    /// <summary>
    /// Represents a holder used to save temporary items to 
    /// the TemporaryItemsStorage.
    /// </summary>
    public interface ITempItemHolder {

        /// <summary>
        /// Gets a value indicating whether the lease time 
        /// for the current lease has expired.
        /// </summary>
        bool IsExpired { get; }

        /// <summary>
        /// Gets an identifier of the current item.
        /// </summary>
        string Key { get; }
    }//interface
}//ns
