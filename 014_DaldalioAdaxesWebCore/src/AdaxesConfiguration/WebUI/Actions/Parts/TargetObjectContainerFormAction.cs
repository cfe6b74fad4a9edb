/*
 * Extends TargetObjectContainerAction with a required FormCustomization, giving subclasses an
 * object selection, a container selection and a form setup.
 */
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    public abstract class TargetObjectContainerFormAction : TargetObjectContainerAction
    {
        private FormCustomization formCustomization;

        /// <summary>
        /// Null checks run from the base down: targetObjectSelection, then
        /// targetContainerSelection, then formCustomization here, and the first null in that order
        /// decides which ArgumentNullException is thrown. Example: a valid object selection with a
        /// null container and a null form throws for targetContainerSelection.
        /// </summary>
        protected TargetObjectContainerFormAction(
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
            AccessControlSettings accessControl)
            : base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled, iconIndex, targetObjectSelection, targetContainerSelection, accessControl)
        {
            if (formCustomization == null)
            {
                throw new ArgumentNullException("formCustomization");
            }

            this.formCustomization = formCustomization;
        }

        [NotNull]
        public FormCustomization FormCustomization => formCustomization;
    }
}
