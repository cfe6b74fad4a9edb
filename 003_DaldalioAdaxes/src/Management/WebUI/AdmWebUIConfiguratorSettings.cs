using System;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

// ReSharper disable once CheckNamespace
namespace Daldalio.Adaxes.Management.WebUI
{
    /// <summary>
    /// Represents the settings that are needed for the web admin's Configurator.
    /// </summary>
    [Serializable]
    public class AdmWebUIConfiguratorSettings : IAdmWebUIConfiguratorSettings
    {
        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether autologon is enabled.
        /// </summary>
        ///
        /// <value><c>True</c> if autologon is enabled, <c>false</c> otherwise.
        /// </value>
        /// <returns><c>True</c> if autologon is enabled, <c>false</c> otherwise.
        /// </returns>
        [XmlAttribute("isAutologonEnabled")]
        public bool IsAutologonEnabled
        {
            // Defaults to false when the attribute is missing from the XML.
            get { return this.isAutologonEnabled; }
            set { this.isAutologonEnabled = value; }
        }

        #endregion

        #region Private fields

        private bool isAutologonEnabled;
        #endregion
    }
}
