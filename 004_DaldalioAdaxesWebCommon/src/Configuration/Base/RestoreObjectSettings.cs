/*
 * Holds two restore flags and a required target-container selection, all fixed at construction and
 * exposed through get-only properties. Unlike many settings types here, it is not marked
 * [Serializable].
 */
using System;

using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    public class RestoreObjectSettings
    {
        private readonly bool alwaysUseOriginalName;
        private readonly bool alwaysRestoreToLastKnownLocation;
        private readonly TargetContainerSelection targetContainerSelection;

        /// <summary>
        /// Rejects a null selection with ArgumentNullException, so TargetContainerSelection is
        /// never null. The two flags are stored without being checked against the selection or each
        /// other.
        /// </summary>
        public RestoreObjectSettings(bool alwaysUseOriginalName, bool alwaysRestoreToLastKnownLocation, TargetContainerSelection targetContainerSelection)
        {
            if (targetContainerSelection == null)
            {
                throw new ArgumentNullException("targetContainerSelection");
            }

            this.alwaysUseOriginalName = alwaysUseOriginalName;
            this.alwaysRestoreToLastKnownLocation = alwaysRestoreToLastKnownLocation;
            this.targetContainerSelection = targetContainerSelection;
        }

        public bool AlwaysUseOriginalName
        {
            get
            {
                return alwaysUseOriginalName;
            }
        }

        public bool AlwaysRestoreToLastKnownLocation
        {
            get
            {
                return alwaysRestoreToLastKnownLocation;
            }
        }

        public TargetContainerSelection TargetContainerSelection
        {
            get
            {
                return targetContainerSelection;
            }
        }
    }
}
