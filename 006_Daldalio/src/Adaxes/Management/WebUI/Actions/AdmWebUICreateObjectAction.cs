using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to create a new object of a particular type.
    /// </summary>
    [XmlRootAttribute("createObject", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUICreateObjectAction : Parts.AdmWebUITargetContainerFormAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUICreateObjectAction
    {
        #region Constructors

        /// <summary>
        /// Required by XmlSerializer for loading the action from XML.
        /// </summary>
        public AdmWebUICreateObjectAction()
        {
        }

        public AdmWebUICreateObjectAction(Guid id, string displayName, string description, string confirmation,
            bool enabled, string objectType, bool isDisplayNewObject)
            : base(id, displayName, description, confirmation, enabled)
        {
            // Stored as given; no check is made that the pseudonym names a known type.
            this.objectType = objectType;
            this.isDisplayNewObject = isDisplayNewObject;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_NEWOBJECT.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT; }
        }

        /// <summary>
        /// Gets or sets the type of the new object.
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
        /// Defines if the action will also display a form to create a new object.
        /// </summary>
        [XmlAttribute("isDisplayNewObject")]
        public bool IsDisplayNewObject
        {
            get
            {
                return this.isDisplayNewObject;
            }
            set
            {
                this.isDisplayNewObject = value;
            }
        }
        #endregion


        #region Private Members

        /// <summary>
        /// Null when the objectType attribute is missing.
        /// </summary>
        private string objectType;
        /// <summary>
        /// False when the isDisplayNewObject attribute is missing.
        /// </summary>
        private bool isDisplayNewObject;

        #endregion
    }
}
