namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// An editing session over the property values of one directory object: the properties shown,
    /// their current values, the modifications made and the binary values uploaded for them.
    /// </summary>
    public interface IEditDirectoryValuesSession
    {
        string Id { get; }

        DateTime ExpiresAtUtc { get; }

        PropertyInfoDto[] GetProperties();

        Task SetProperties(string[] properties);

        string[] GetMissingRequiredProperties();

        PropertyValuesDto[] GetValues();

        Task<SetPropertyValuesResultDto> SetValues(PropertyValuesDto[] modifications);

        Task<SetPropertyValuesResultDto> InitM365AccountProperties(int usn);

        Task<SetPropertyValuesResultDto> ResetModifications(string[] properties);

        /// <summary>
        /// Keeps a binary value in the session and returns the id it is referred to by.
        /// </summary>
        string AddBlobValue(byte[] value);

        byte[] GetBlobValue(string valueId);

        bool HasBlobValue(string valueId);

        string[] GetAllBlobIds();

        /// <summary>
        /// Moves the expiry of the session forward.
        /// </summary>
        void Prolong();
    }
}
