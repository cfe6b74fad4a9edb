/*
 * Describes a Web UI action that shows the objects picked by its TargetObjectSelection. It keeps
 * an object type name, a required ViewCustomization and a flag named for viewing in a wizard.
 * These are stored in the constructor and exposed read-only, so a constructed instance does not
 * change through its public members.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;

    public class ViewObjectAction : TargetObjectAction
    {
        /// <summary>
        /// Stored without a check, so it may be null or empty.
        /// </summary>
        private readonly string objectType;

        private ViewCustomization viewCustomization;

        /// <summary>
        /// Not readonly, but written only in the constructor.
        /// </summary>
        private bool isViewInWizard;

        public ViewObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            string objectType,
            ViewCustomization viewCustomization,
            bool isViewInWizard,
            AccessControlSettings accessControl)
            : base(
                  id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex,
                  targetObjectSelection, accessControl)
        {
            // Only the view customization is validated; objectType and isViewInWizard are stored
            // as given.
            if (viewCustomization == null)
            {
                throw new ArgumentNullException("viewCustomization");
            }

            this.objectType = objectType;
            this.viewCustomization = viewCustomization;
            this.isViewInWizard = isViewInWizard;
        }

        public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
        {
            get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT; }
        }

        public string ObjectType
        {
            get { return this.objectType; }
        }

        public ViewCustomization ViewCustomization
        {
            get { return this.viewCustomization; }
        }

        public bool IsViewInWizard
        {
            get { return this.isViewInWizard; }
        }
    }
}
