/*
 * Describes a change-password web interface action that carries two customizations: one for a
 * custom message and one for password settings. Callers read them through properties typed as
 * interfaces. The XML serializer reads and writes the same fields through the concrete Internal
 * properties. Both fields start as new instances, and the setters replace null with a fresh
 * instance, so the getters never return null.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    [XmlRoot("changePassword", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIChangePasswordAction : AdmWebUITargetObjectAction, IAdmWebUIChangePasswordAction2
    {
        /// <summary>
        /// Both fields are created up front, so the customizations exist even when the XML has no
        /// matching element.
        /// </summary>
        private AdmWebUICustomMessageCustomization customMessageCustomization = new AdmWebUICustomMessageCustomization();
        private AdmWebUIChangePasswordSettingsCustomization parametersCustomization = new AdmWebUIChangePasswordSettingsCustomization();

        public AdmWebUIChangePasswordAction()
        {
        }

        public AdmWebUIChangePasswordAction(System.Guid id, string displayName, string description, string confirmation, bool enabled)
            : base(id, displayName, description, confirmation, enabled)
        {

        }

        #region AdmWebUIActionBase Overrides

        [XmlIgnore()]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD; }
        }
        #endregion

        [XmlIgnore()]
        public IAdmWebUICustomMessageCustomization CustomMessageCustomization
        {
            get { return this.customMessageCustomization; }
        }

        [XmlIgnore()]
        public IAdmWebUIChangePasswordSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }

        public void PingAdmWebUIChangePasswordAction2() { }

        #region XML Serialization

        [XmlElement("customMessageCustomization", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUICustomMessageCustomization CustomMessageCustomizationInternal
        {
            get { return customMessageCustomization; }
            // A missing or null element becomes a default object instead of leaving the field
            // null, which keeps the interface getter usable.
            set { customMessageCustomization = (value != null) ? value : new AdmWebUICustomMessageCustomization(); }
        }

        [XmlElement("parametersCustomization", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIChangePasswordSettingsCustomization ParametersCustomizationInternal
        {
            get { return parametersCustomization; }
            set { parametersCustomization = (value != null) ? value : new AdmWebUIChangePasswordSettingsCustomization(); }
        }

        #endregion
    }
}
