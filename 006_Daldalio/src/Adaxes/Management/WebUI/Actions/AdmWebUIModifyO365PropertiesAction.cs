using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage
    /// O365 related attributes and properties of the specified user.
    /// User to be managed must be specified as the target of this action instance.
    /// </summary>
    [XmlRootAttribute("modifyO365Properties", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIModifyO365PropertiesAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIModifyO365PropertiesAction
    {
        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_MANAGEO365PROPERTIES.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Constant, and excluded from the XML through XmlIgnore.
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES; }
        }

        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUIO365PropertiesSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// See documentation of base class for method description.
        /// </summary>
        /// <param name="children">A result list of child containers.</param>
        protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            // Rejected before the base call so that nothing is added to a null list.
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }
            // The base containers go first and the O365 customization is appended last.
            base.AddChildContainers(children);
            children.Add(this.parametersCustomization);
        }

        #endregion

        #region Internal Properties

        [XmlElement("parametersCustomization", Namespace = "http://daldalio.com/adaxes")]
        public Parts.AdmWebUIO365PropertiesSettingsCustomization ParametersCustomizationInternal
        {
            get { return this.parametersCustomization; }
            // A missing parametersCustomization element in the XML becomes an empty instance.
            set { this.parametersCustomization = value ?? new Parts.AdmWebUIO365PropertiesSettingsCustomization(); }
        }
        #endregion


        #region Private Members
        private Parts.AdmWebUIO365PropertiesSettingsCustomization parametersCustomization = new Parts.AdmWebUIO365PropertiesSettingsCustomization();

        #endregion
    }
}
