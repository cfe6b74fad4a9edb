/*
 * Describes a configured Web UI action that creates a new object inside a container chosen through
 * a TargetContainerSelection. The shared action settings, the container selection and the
 * FormCustomization go to TargetContainerFormAction. This class keeps only objectType and
 * isDisplayNewObject, stores them as given and exposes them read-only, so an instance does not
 * change after construction.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

    public class CreateObjectAction : TargetContainerFormAction
    {
        /// <summary>
        /// Stored without any check, so a null or empty type name passes through unchanged.
        /// </summary>
        private readonly string objectType;

        private readonly bool isDisplayNewObject;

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
            bool isDisplayNewObject,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetContainerSelection, formCustomization, accessControl)
        {
            this.objectType = objectType;
            this.isDisplayNewObject = isDisplayNewObject;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            // Each action class shown returns its own member of this enum, which is what tells
            // them apart.
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT; }
        }

        public string ObjectType
        {
            get { return this.objectType; }
        }

        public bool IsDisplayNewObject
        {
            get { return this.isDisplayNewObject; }
        }
    }
}
