namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    /// <summary>
    /// System.Text.Json writes a byte array as a Base64 string and reads it back the same way.
    /// </summary>
    public class LicensingSettingsDto
    {
        /// <summary>
        /// Content of ALP license file, encoded by BASE-64.
        /// </summary>
        public byte[]? License { get; set; }
    }
}
