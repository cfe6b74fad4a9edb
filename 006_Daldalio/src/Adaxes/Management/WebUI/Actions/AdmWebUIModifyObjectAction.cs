using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to change the properties
    /// of the object which context is being editing currently on the corresponded form.
    /// </summary>
    [XmlRootAttribute("modifyObject", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIModifyObjectAction : Parts.AdmWebUITargetObjectAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIModifyObjectAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer; formCustomization is created by its field initializer.
        /// </summary>
        public AdmWebUIModifyObjectAction()
        {
        }

        /// <summary>
        /// Unlike create and copy, this constructor takes no display-new-object flag.
        /// </summary>
        public AdmWebUIModifyObjectAction(Guid id, string displayName, string description, string confirmation,
            bool enabled, string objectType)
            : base(id, displayName, description, confirmation, enabled)
        {
            // Null when the objectType attribute is absent.
            this.objectType = objectType;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the object. This can be a pseudonym of an object attribute (an alias).
        /// </summary>
        /// <remarks>
        /// The object type is defined by the value of particular object attribute.
        /// An administrator specifies which attribute will be used for getting the pseudonym.
        /// For example, if sAMAccountName attribute was specified for getting objectType pseudonyms
        /// then the mentioned pseudonyms could be one of the "user", "group", "contact" and so on.
        /// This approach makes it easier for a script author to specify required object type using
        /// more readable string instead of its LDAP path.
        /// </remarks>
        [XmlAttribute("objectType")]
        public string ObjectType
        {
            get
            {
                return this.objectType;
            }
            set
            {
                this.objectType = value;
            }
        }

        /// <summary>
        /// Gets or sets the container which holds the settings which control properties
        /// on the form which appears when this action is called.
        /// </summary>
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization FormCustomization
        {
            // Never null, because both the initializer and the setter replace null with an empty
            // instance.
            get { return this.formCustomization; }
        }

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_EDITOBJECT.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT; }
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
            // The base containers go first and the form customization is appended last.
            base.AddChildContainers(children);
            children.Add(this.formCustomization);
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the container which holds the settings which control properties
        /// on the form which appears when this action is called.
        /// </summary>
        [XmlElement("formCustomization", Namespace = "http://daldalio.com/adaxes")]
        public Parts.AdmWebUIFormCustomization FormCustomizationInternal
        {
            get { return this.formCustomization; }
            // A missing formCustomization element in the XML becomes an empty form customization.
            set { this.formCustomization = value ?? new Parts.AdmWebUIFormCustomization(); }
        }

        #endregion

        #region Private Members

        private string objectType;
        /// <summary>
        /// Created up front so that an action built in code still has a form customization to
        /// expose.
        /// </summary>
        private Parts.AdmWebUIFormCustomization formCustomization = new Parts.AdmWebUIFormCustomization();

        #endregion
    }
}
