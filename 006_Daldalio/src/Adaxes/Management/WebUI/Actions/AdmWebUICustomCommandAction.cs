/*
 * Defines a web UI action, stored as the customCommand XML root, that names a custom command by an
 * id string and can carry a settings customization object. The id is written as an XML attribute
 * and the customization as a child element through SettingsCustomizationInternal. The interface
 * property SettingsCustomization reads and writes the same field, and ActionType always reports
 * the custom command type.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which executes a custom command
    /// specified by the its id.
    /// NOTE: This action can be applied only to AD objects.
    /// Also this action can be interpreted by the browser.
    /// </summary>
    [XmlRootAttribute("customCommand", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUICustomCommandAction : Parts.AdmWebUITargetObjectAction,
        IAdmWebUICustomCommandAction2
    {
        #region IAdmWebUICustomCommandAction

        /// <summary>
        /// Kept as given, with no check of its format or whether it is null.
        /// </summary>
        [XmlAttribute("customCommandId")]
        public string CustomCommandId
        {
            get
            {
                return this.customCommandId;
            }
            set
            {
                this.customCommandId = value;
            }
        }

        [XmlIgnore]
        public IAdmWebUICustomCommandSettingsCustomization SettingsCustomization
        {
            get
            {
                // When no customization is set, a new default object is returned on each call and
                // is not stored, so edits to it last only if it is assigned back through the
                // setter.
                return this.settingsCustomization ?? new Parts.AdmWebUICustomCommandSettingsCustomization();
            }
            set
            {
                // The value must be the concrete Parts type, or the cast throws
                // InvalidCastException; null passes through and clears the field.
                this.settingsCustomization = (Parts.AdmWebUICustomCommandSettingsCustomization)value;
            }
        }

        #endregion

        #region IAdmWebUICustomCommandAction2

        /// <summary>
        /// Empty member that satisfies the second interface; it has no effect.
        /// </summary>
        public void PingIAdmWebUICustomCommandAction2()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_DELEGATECLIENTACTION.
        /// </summary>
        [XmlIgnore]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND; }
        }

        /// <summary>
        /// The XML serializer uses this property rather than SettingsCustomization, so a null field
        /// writes no settingsCustomization element.
        /// </summary>
        [XmlElement("settingsCustomization", Namespace = "http://daldalio.com/adaxes")]
        public Parts.AdmWebUICustomCommandSettingsCustomization SettingsCustomizationInternal
        {
            get
            {
                return this.settingsCustomization;
            }
            set
            {
                this.settingsCustomization = value;
            }
        }

        #endregion

        #region Private Members
        private string customCommandId;
        private Parts.AdmWebUICustomCommandSettingsCustomization settingsCustomization;

        #endregion
    }
}
