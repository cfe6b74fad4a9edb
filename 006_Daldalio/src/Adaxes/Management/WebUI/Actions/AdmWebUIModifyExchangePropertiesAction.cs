using System;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage
    /// Exchange server related attributes and properties of the specified object.
    /// NOTE: This action can be applied only to AD objects.
    /// </summary>
    [XmlRootAttribute("modifyExchangeProperties", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIModifyExchangePropertiesAction : Parts.AdmWebUITargetObjectAction,
        IAdmWebUIModifyExchangePropertiesAction2
    {
        #region Properties

        /// <summary>
        /// Gets ADM_WEBUI_ACTION_TYPE_MANAGEEXCHANGEPROPERTIES.
        /// </summary>
        [XmlIgnore]
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES; }
        }

        /// <summary>
        /// Gets or sets the type of the Exchange recipient.
        /// </summary>
        [Obsolete("Property RecipeintType is deprecated, use IAdmWebUIModifyExchangePropertiesAction2.RecipientType instead.")]
        [XmlIgnore]
        public ADM_WEBUI_RECIPEINT_TYPES_ENUM RecipeintType
        {
            get
            {
                // Casts across enums by numeric value only, so it depends on the two enums sharing
                // the same numbers.
                return (ADM_WEBUI_RECIPEINT_TYPES_ENUM)this.propertiesRecipientType;
            }
            set
            {
                // Both the deprecated and the current property write the same field.
                this.propertiesRecipientType = (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM)value;
            }
        }

        /// <summary>
        /// Gets or sets the settings which control interface of the form
        /// which will be shown when the action is invoked.
        /// </summary>
        [XmlIgnore]
        public IAdmWebUIExchangePropertiesSettings Parameters
        {
            get
            {
                // A new empty instance is returned when nothing is stored, and it is not kept.
                return this.parameters ?? new AdmWebUIExchangePropertiesSettings();
            }
            set
            {
                // The cast throws InvalidCastException for other implementations of the interface.
                this.parameters = (AdmWebUIExchangePropertiesSettings)value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the Exchange recipient.
        /// </summary>
        [XmlIgnore]
        public ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType
        {
            get
            {
                return this.propertiesRecipientType;
            }
            set
            {
                this.propertiesRecipientType = value;
            }
        }

        #endregion

        #region IAdmWebUIModifyExchangePropertiesAction2

        /// <summary>
        /// Has no body; it exists only to satisfy the second interface.
        /// </summary>
        public void PingIAdmWebUIModifyExchangePropertiesAction2()
        {
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the settings which control interface of the form
        /// which will be shown when the action is invoked.
        /// </summary>
        [XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangePropertiesSettings ParametersInternal
        {
            get
            {
                return this.parameters;
            }
            set
            {
                this.parameters = value;
            }
        }

        /// <summary>
        /// Gets or sets type of the recipient.
        /// </summary>
        [XmlAttribute("recipeintType")]
        public int RecipientTypeInternal
        {
            // The enum is serialized as an integer under the attribute name "recipeintType", which
            // must stay spelled that way to match existing XML.
            get
            {
                return (int)this.propertiesRecipientType;
            }
            set
            {
                // Any integer is accepted, including values that match no enum member.
                this.propertiesRecipientType = (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM)value;
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Defaults to the enum's zero value when the attribute is absent.
        /// </summary>
        private ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM propertiesRecipientType;
        private AdmWebUIExchangePropertiesSettings parameters;

        #endregion
    }
}
