/*
 * Abstract base for actions that need both a target container selection and a form customization,
 * on top of the common fields kept by WebUIAction. Subclasses still supply ActionType.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public abstract class TargetContainerFormAction : WebUIAction
    {
        private TargetContainerSelection targetContainerSelection;

        private FormCustomization formCustomization;

        /// <summary>
        /// The base constructor runs before this body, so the common fields are stored before the
        /// two null checks. The checks then run in parameter order, so with both arguments null the
        /// exception names targetContainerSelection.
        /// </summary>
        protected TargetContainerFormAction(
            string id,
            string displayName,
            bool enabled,
            string description,
            string confirmation,
            bool isCustomConfirmationEnabled,
            int iconIndex,
            TargetContainerSelection targetContainerSelection,
            FormCustomization formCustomization,
            AccessControlSettings accessControl)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, accessControl)
        {
            if (targetContainerSelection == null)
            {
                throw new ArgumentNullException("targetContainerSelection");
            }

            if (formCustomization == null)
            {
                throw new ArgumentNullException("formCustomization");
            }

            this.targetContainerSelection = targetContainerSelection;
            this.formCustomization = formCustomization;
        }

        [NotNull]
        public TargetContainerSelection TargetContainerSelection => targetContainerSelection;

        [NotNull]
        public FormCustomization FormCustomization => formCustomization;
    }
}
