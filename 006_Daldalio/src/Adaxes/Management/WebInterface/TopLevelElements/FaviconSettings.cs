using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Settings for the favicon.
    /// </summary>
    [XmlRoot ("faviconSettings", Namespace= "http://configuration.example/adaxes")]
    public class FaviconSettings: ConfigurationSettingsContainer
    {
        #region Public properties

        /// <seealso cref="faviconBytes"/>
        [XmlElement ("faviconBytes", Namespace="http://configuration.example/adaxes")]
        public byte[] FaviconBytes {
            // Never returns null: a missing value reads as an empty array, so the serializer and
            // ToDto always get an array.
            get {
                return faviconBytes ?? (faviconBytes = new byte[] {});
            }
            set {
                // Assigning null stores an empty array instead.
                faviconBytes = value ?? new byte[] {};
            }
        }

        #endregion

        #region Conversion to/from DTO

        /// <summary>
        /// Converts current settings to DTO representation.
        /// </summary>
        /// <returns>DTO representation of current settings.</returns>
        public FaviconSettingsDto ToDto ()
        {
            // The DTO gets the same array reference, so changes made through the DTO are visible
            // here until FaviconBytes is reassigned.
            return new FaviconSettingsDto {
                FaviconBytes = FaviconBytes
            };
        }

        /// <summary>
        /// Copies current settings from DTO representation.
        /// </summary>
        /// <param name="dto">DTO representation to copy from.</param>
        public void FromDto (FaviconSettingsDto dto)
        {
            FaviconBytes = dto.FaviconBytes ?? new byte[] {};
        }

        #endregion

        #region Private fields

        private byte[] faviconBytes;

        #endregion
    }
}
