/*
 * Describes a Web UI action that edits the objects picked by its TargetObjectSelection through a
 * form. It keeps an object type name and a FormCustomization. The customization is required and
 * stored here rather than in the base, while the type name is stored unchecked.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class ModifyObjectAction : TargetObjectAction
    {
        /// <summary>
        /// May be null or empty; only formCustomization is validated.
        /// </summary>
        private readonly string objectType;

        private FormCustomization formCustomization;

        public ModifyObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            string objectType,
            FormCustomization formCustomization,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // CreateObjectAction passes its FormCustomization to its base class without a check
            // here. This class stores its own and rejects null.
            if (formCustomization == null)
            {
                throw new ArgumentNullException("formCustomization");
            }

            this.objectType = objectType;
            this.formCustomization = formCustomization;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT; }
        }

        public string ObjectType
        {
            get { return this.objectType; }
        }

        public FormCustomization FormCustomization
        {
            get { return this.formCustomization; }
        }
    }
}
