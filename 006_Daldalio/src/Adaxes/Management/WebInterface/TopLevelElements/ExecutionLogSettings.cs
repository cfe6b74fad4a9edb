/*
 * Stores how the execution log is displayed and expanded, and carries both choices between XML and
 * a DTO. Each enum is hidden from XmlSerializer and written instead through an int property as the
 * executionLogDisplayMode or executionLogExpandMode attribute. The public property and the int
 * property share one field. ToDto and FromDto copy both values directly.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Settings for the execution log.
    /// </summary>
    [XmlRoot("managementExecutionLogSettings", Namespace="http://configuration.example/adaxes")]
    public class ExecutionLogSettings: ConfigurationSettingsContainer
	{
        #region Public properties

        /// <seealso cref="ExecutionLogDisplayMode"/>
        [XmlIgnore]
        public ExecutionLogDisplayMode ExecutionLogDisplayMode {
            get {
                return executionLogDisplayMode;
            }
            set {
                executionLogDisplayMode = value;
            }
        }

        /// <seealso cref="ExecutionLogExpandMode"/>
        [XmlIgnore]
        public ExecutionLogExpandMode ExecutionLogExpandMode {
            get {
                return executionLogExpandMode;
            }
            set {
                executionLogExpandMode = value;
            }
        }

        #endregion

        #region XML serialization for delayed values initializing

        /// <summary>
        /// Stores the display mode by its numeric value. Reading the attribute casts the number
        /// back into the same field that ExecutionLogDisplayMode uses.
        /// </summary>
        [XmlAttribute ("executionLogDisplayMode")]
        public int ExecutionLogDisplayModeInternal {
            get {
                return (int) executionLogDisplayMode;
            }
            set {
                executionLogDisplayMode = (ExecutionLogDisplayMode) value;
            }
        }

        /// <summary>
        /// The same int mirror as above, for the expand mode.
        /// </summary>
        [XmlAttribute ("executionLogExpandMode")]
        public int ExecutionLogExpandModeInternal {
            get {
                return (int) executionLogExpandMode;
            }
            set {
                executionLogExpandMode = (ExecutionLogExpandMode) value;
            }
        }

        #endregion

        #region Conversion to/from DTO

        /// <summary>
        /// Converts current settings to DTO representation.
        /// </summary>
        /// <returns>DTO representation of current settings.</returns>
        public ExecutionLogSettingsDto ToDto ()
        {
            return new ExecutionLogSettingsDto {
                DisplayMode = ExecutionLogDisplayMode,
                ExpandMode = ExecutionLogExpandMode
            };
        }

        /// <summary>
        /// Copies current settings from DTO representation.
        /// </summary>
        /// <param name="dto">DTO representation to copy from.</param>
        public void FromDto (ExecutionLogSettingsDto dto)
        {
            // Both modes are always overwritten, so dto must not be null, and its values replace
            // whatever was loaded from XML.
            ExecutionLogDisplayMode = dto.DisplayMode;
            ExecutionLogExpandMode = dto.ExpandMode;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both fields hold the zero value of their enums when the XML has no attribute and FromDto
        /// has not run.
        /// </summary>
        private ExecutionLogDisplayMode executionLogDisplayMode;
        private ExecutionLogExpandMode executionLogExpandMode;

        #endregion
	}
}
