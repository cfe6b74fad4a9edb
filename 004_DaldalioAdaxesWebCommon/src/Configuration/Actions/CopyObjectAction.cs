using System;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions
{
    /// <summary>
    /// Action of directory object copying.
    /// </summary>
    [Serializable]
    public class CopyObjectAction : TargetObjectContainerFormAction
    {
        #region Fields
        /// <summary>
        /// The object type is stored without a check and may be null.
        /// </summary>
        private readonly string objectType;
        private readonly bool isDisplayNewObject;
        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Creates an action of directory object copying.
        /// </summary>
        /// <param name="id">ID.</param>
        /// <param name="displayName">Name in UI.</param>
        /// <param name="enabled">Is action enabled.</param>
        /// <param name="description">Description.</param>
        /// <param name="confirmation">Confirmation.</param>
        /// <param name="isCustomConfirmationEnabled">Is custom confirmation enabled.</param>
        /// <param name="iconIndex">Icon index.</param>
        /// <param name="targetObjectSelection">Selection of target objects.</param>
        /// <param name="targetContainerSelection">Selection of target containers.</param>
        /// <param name="formCustomization">Form customization.</param>
        /// <param name="objectType">Object type.</param>
        /// <param name="isDisplayNewObject">Should the form be displayed after the creation of a new object.</param>
        public CopyObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            TargetContainerSelection targetContainerSelection,
            FormCustomization formCustomization,
            string objectType, 
            bool isDisplayNewObject)
            : base(
            id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
            targetObjectSelection, targetContainerSelection, formCustomization)
        {
            // The target object, container and form arguments are handed to the base class; only
            // these two values are stored here.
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
            // Copying is reported as its own action type, separate from CREATE_OBJECT, even though
            // the fields match CreateObjectAction.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_ACTION_TYPE_COPY_OBJECT; }
        }

        /// <summary>
        /// Object type.
        /// </summary>
        public string ObjectType
        {
            get { return objectType; }
        }

        /// <summary>
        /// Should the form be displayed after the creation of a new object.
        /// </summary>
        public bool IsDisplayNewObject
        {
            get { return isDisplayNewObject; }
        }
        #endregion //Properties
    }
}
