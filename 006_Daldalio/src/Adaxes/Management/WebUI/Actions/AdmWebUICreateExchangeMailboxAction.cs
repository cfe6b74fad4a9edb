using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to create
    /// a mailbox of the Microsoft Exchange Server for the specified user.
    /// </summary>
    [XmlRootAttribute("createExchangeMailbox", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUICreateExchangeMailboxAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer; the settings container is already created by its field
        /// initializer.
        /// </summary>
        public AdmWebUICreateExchangeMailboxAction()
        {
        }

        public AdmWebUICreateExchangeMailboxAction(Guid id, string displayName, string description, string confirmation,
            bool enabled)
            : base(id, displayName, description, confirmation, enabled)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_CREATEMAILBOX.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX; }
        }

        /// <summary>
        /// Gets a collection of settings objects which control creation of an Exchange mailbox.
        /// </summary>
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxSettingsCustomization ParametersCustomization
        {
            get { return this.parametersCustomization; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// See documentation of base class for method description.
        /// </summary>
        /// <param name="children">A result list of child containers.</param>
        protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            // Rejected before the base call so that nothing is added to a null list.
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }
            // The base containers go first and this action's own customization is appended after
            // them, so it is always the last entry.
            base.AddChildContainers(children);
            // Never null here, since both the initializer and the setter replace null with an
            // empty instance.
            children.Add(this.parametersCustomization);
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets a collection of settings objects which control creation of an Exchange mailbox.
        /// </summary>
        [XmlElement("parametersCustomization", Namespace = "http://daldalio.com/adaxes")]
        public Parts.AdmWebUICreateExchangeMailboxSettingsCustomization ParametersCustomizationInternal
        {
            get { return this.parametersCustomization; }
            // A missing or nil parametersCustomization element in the XML becomes an empty
            // instance, which keeps ParametersCustomization and AddChildContainers free of nulls.
            set { this.parametersCustomization = value ?? new Parts.AdmWebUICreateExchangeMailboxSettingsCustomization(); }
        }

        #endregion

        #region Private Members
        private Parts.AdmWebUICreateExchangeMailboxSettingsCustomization parametersCustomization = new Parts.AdmWebUICreateExchangeMailboxSettingsCustomization();

        #endregion
    }
}
