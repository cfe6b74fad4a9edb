using System;

using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to copy the specified existing object.
    /// NOTE: This action can be applied only to AD objects.
    /// </summary>
    [XmlRoot("copyObject", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUICopyObjectAction : Parts.AdmWebUITargetObjectContainerFormAction,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUICopyObjectAction
    {
        #region Constructors

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the action from XML;
        /// the fields then keep their defaults until the attributes are read.
        /// </summary>
        public AdmWebUICopyObjectAction()
        {
        }

        /// <summary>
        /// The base receives the common action settings; only the copy-specific values are stored
        /// here.
        /// </summary>
        public AdmWebUICopyObjectAction(Guid id, string displayName, string description, string confirmation,
             bool enabled, string objectType, bool isDisplayNewObject)
            : base(id, displayName, description, confirmation, enabled)
        {
            this.objectType = objectType;
            this.isDisplayNewObject = isDisplayNewObject;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_COPYOBJECT.
        /// </summary>
        [XmlIgnore]
        public override Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get
            {
                // Fixed per class, so the action kind comes from the concrete type rather than
                // from the XML; the property is excluded from serialization.
                return Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT;
            }
        }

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
        /// Defines if the action will also display a form to create a copy of the specified object.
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
        /// Left null when the attribute is absent from the XML, so readers of ObjectType must
        /// handle null.
        /// </summary>
        private string objectType;
        /// <summary>
        /// Defaults to false when the XML omits the isDisplayNewObject attribute.
        /// </summary>
        private bool isDisplayNewObject;

        #endregion
    }
}
