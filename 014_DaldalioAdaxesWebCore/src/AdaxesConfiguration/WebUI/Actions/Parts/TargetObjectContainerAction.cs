/*
 * Adds a required container selection to TargetObjectAction, so derived actions carry both an
 * object selection and a container selection.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public abstract class TargetObjectContainerAction : TargetObjectAction
    {
        private TargetContainerSelection targetContainerSelection;

        protected TargetObjectContainerAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            TargetContainerSelection targetContainerSelection,
            AccessControlSettings accessControl)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection, accessControl)
        {
            // Because the base chain runs first, a call with both selections null throws for
            // targetObjectSelection, not for targetContainerSelection. This check is reached only
            // once the object selection is present.
            if (targetContainerSelection == null)
            {
                throw new ArgumentNullException("targetContainerSelection");
            }

            this.targetContainerSelection = targetContainerSelection;
        }

        [NotNull]
        public TargetContainerSelection TargetContainerSelection => targetContainerSelection;


    }
}
