/*
 * Defines a web UI action on a target object, stored as the moveExchangeMailbox XML root, that
 * carries a mailbox-move settings customization. The field is created with the object, and the
 * serializer setter replaces null with a new default, so ParametersCustomization never returns
 * null. AddChildContainers relies on this and appends the customization after the base containers.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    [XmlRootAttribute("moveExchangeMailbox", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIMoveExchangeMailboxAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxAction
    {
        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_MOVEMAILBOX.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX; }
        }

        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// See documentation of base class for method description.
        /// </summary>
        /// <param name="children">A result list of child containers.</param>
        protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }
            // The base containers are added first, so this object's customization comes after them
            // in the list.
            base.AddChildContainers(children);
            children.Add(this.parametersCustomization);
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// The element is named parameters, not parametersCustomization; changing it would stop
        /// stored XML from binding to this property.
        /// </summary>
        [XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
        public Parts.AdmWebUIMoveExchangeMailboxSettingsCustomization ParametersCustomizationInternal
        {
            get { return this.parametersCustomization; }
            // A null value, from XML without the element or from a caller, becomes a new default
            // object, which keeps the field non-null for the getter and for AddChildContainers.
            set { this.parametersCustomization = value ?? new Parts.AdmWebUIMoveExchangeMailboxSettingsCustomization(); }
        }

        #endregion Internal Properties

        #region Private Members

        private Parts.AdmWebUIMoveExchangeMailboxSettingsCustomization parametersCustomization = new Parts.AdmWebUIMoveExchangeMailboxSettingsCustomization();

        #endregion Private Members
    }
}
