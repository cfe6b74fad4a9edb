using System;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of a new directory object creation.
    /// </summary>
    [Serializable]
    public class CreateObjectAction : TargetContainerFormAction
    {
        #region Fields
        /// <summary>
        /// This matches the field pair in CopyObjectAction, but here there is no source object,
        /// only a target container.
        /// </summary>
        private readonly string objectType;
        private readonly bool isDisplayNewObject;
        #endregion //Fields

        #region Constructor
        /// <summary>
        /// Creates an instance of the action of a new directory object creation.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetContainerSelection">Selection of host containers.</param>
        /// <param name="formCustomization">Form customization.</param>
        /// <param name="objectType">Object type.</param>
        /// <param name="isDisplayNewObject">Should the form be displayed after object creation.</param>
        public CreateObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetContainerSelection targetContainerSelection,
            FormCustomization formCustomization,
            string objectType,
            bool isDisplayNewObject)
            :
                base(
                    id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                    targetContainerSelection, formCustomization)
        {
            // The object type is not validated and may be null.
            this.objectType = objectType;
            this.isDisplayNewObject = isDisplayNewObject;
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Type of the action.
        /// </summary>
        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_CREATE_OBJECT; }
        }

        /// <summary>
        /// Object type.
        /// </summary>
        public string ObjectType
        {
            get { return objectType; }
        }

        /// <summary>
        /// Should the form be displayed after object creation.
        /// </summary>
        public bool IsDisplayNewObject
        {
            get { return isDisplayNewObject; }
        }
        #endregion //Properties
    }
}
