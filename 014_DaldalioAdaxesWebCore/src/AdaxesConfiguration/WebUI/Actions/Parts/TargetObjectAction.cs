/*
 * Abstract base for actions that act on selected directory objects, adding a required
 * TargetObjectSelection to the common WebUIAction fields. The container, form and group variants
 * in this folder build on it.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public abstract class TargetObjectAction : WebUIAction
    {
        private TargetObjectSelection targetObjectSelection;

        protected TargetObjectAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            AccessControlSettings accessControl)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, accessControl)
        {
            // Runs after the base constructor has stored the common fields; a null selection
            // throws, so no instance is returned.
            if (targetObjectSelection == null)
            {
                throw new ArgumentNullException("targetObjectSelection");
            }

            this.targetObjectSelection = targetObjectSelection;
        }

        [NotNull]
        public TargetObjectSelection TargetObjectSelection => targetObjectSelection;
    }
}
