/*
 * Extends TargetObjectAction with a required TargetGroupSelection, so subclasses carry one
 * selection for the objects and one for the group.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public abstract class TargetObjectGroupAction : TargetObjectAction
    {
        private TargetGroupSelection targetGroupSelection;

        protected TargetObjectGroupAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetObjectSelection targetObjectSelection,
            TargetGroupSelection targetGroupSelection,
            AccessControlSettings accessControl)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection, accessControl)
        {
            // Reached only after TargetObjectAction has accepted targetObjectSelection, so with
            // both arguments null the exception names targetObjectSelection. The group selection's
            // own filterSettings is already enforced by the TargetGroupSelection constructor.
            if (targetGroupSelection == null)
            {
                throw new ArgumentNullException("targetGroupSelection");
            }

            this.targetGroupSelection = targetGroupSelection;
        }

        [NotNull]
        public TargetGroupSelection TargetGroupSelection => targetGroupSelection;
    }

}
