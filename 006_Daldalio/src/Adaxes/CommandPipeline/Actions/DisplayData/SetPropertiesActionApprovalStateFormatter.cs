/*
 * Turns a set-properties action that changes an approval request's state into one display line,
 * such as approving, denying or canceling the described operation, optionally followed by a
 * reason. CanFormat accepts only approval-request targets whose property list holds an update of
 * adm-ApprovalState with exactly one integer value that is not pending. BuildDisplayData reads
 * that state again and picks a capitalized template for it. It fills the template with the
 * enclosed description of the operation under approval and stores the text as the primary item.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
    using System;
    using System.Globalization;
    using System.Text;

    using Daldalio.Adaxes.ApprovalRequests;
    using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Resources;

    internal class SetPropertiesActionApprovalStateFormatter : SetPropertiesActionFormatter
    {
        #region SetPropertiesActionFormatter

        public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
        {
            if (!(obj is IAdmApprovalRequest))
            {
                return false;
            }

            ADM_APPROVALSTATE_ENUM state;
            if (!TryGetApprovalState(action, out state))
            {
                return false;
            }

            // Pending is also the value TryGetApprovalState leaves on failure, and it has no
            // approve, deny or cancel wording, so it is rejected.
            if (state == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                return false;
            }

            return true;
        }

        public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
        {
            var request = context.TargetObject as IAdmApprovalRequest;
            // The operation description below is built from the object returned by
            // GetPipelined(false), not from the raw target.
            request = request.GetPipelined(false);

            ADM_APPROVALSTATE_ENUM state;
            // The return value is ignored because CanFormat has already checked the state.
            TryGetApprovalState(action, out state);

            // Any state other than approved, denied or canceled leaves this empty, so the
            // AppendFormat below adds no operation text.
            string operationNameTemplate = String.Empty;
            switch (state)
            {
                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                    operationNameTemplate = ActionNameTemplates.ApproveOperationPresentCapitalizedTemplate;
                    break;

                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                    operationNameTemplate = ActionNameTemplates.DenyOperationPresentCapitalizedTemplate;
                    break;

                case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                    operationNameTemplate = ActionNameTemplates.CancelOperationPresentCapitalizedTemplate;
                    break;
            }

            StringBuilder resultName = new StringBuilder();

            string operationToApproveDescription;
            // A failure while describing the operation does not stop formatting; the not-available
            // text is shown in its place.
            try
            {
                operationToApproveDescription = ((IApprovalRequestInternal)request).BuildDescriptionOfOperationToApprove(false);
            }
            catch (Exception)
            {
                operationToApproveDescription = Strings.NotAvailable;
            }

            resultName.AppendFormat(
                CultureInfo.CurrentCulture,
                operationNameTemplate,
                context.Formatter.EnclosePropertyValue(operationToApproveDescription));

            var reason = GetReason(action);
            // A null or empty reason adds nothing; otherwise the reason follows the operation text
            // after a single space.
            if (!String.IsNullOrEmpty(reason))
            {
                resultName.Append(" ");
                resultName.AppendFormat(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ReasonTemplate,
                    context.Formatter.EnclosePropertyValue(reason));
            }

            context.ResultBuilder.SetPrimaryItem(resultName.ToString());
        }

        public override bool CanOperationNameContainAdditionalData()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Returns true only when adm-ApprovalState is present, its control code is update, and its
        /// values extract as exactly one int. For example, an entry with two values, or one with
        /// any other control code, returns false with result left pending.
        /// </summary>
        private static bool TryGetApprovalState(SetPropertiesAction action, out ADM_APPROVALSTATE_ENUM result)
        {
            result = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;

            if (!action.AdmPropertyList.ContainsEntry("adm-ApprovalState"))
            {
                return false;
            }

            IADsPropertyEntry approvalStateEntry = action.AdmPropertyList.GetEntryWithoutCloning("adm-ApprovalState");
            if (approvalStateEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                return false;
            }

            int[] values;

            try
            {
                // Values that are not ints raise InvalidCastException, which becomes a false
                // result instead of propagating.
                values = AdsPropertyEntry.ExtractRawValues<int>(approvalStateEntry, false);
            }
            catch (InvalidCastException)
            {
                return false;
            }

            if (values.Length != 1)
            {
                return false;
            }

            result = (ADM_APPROVALSTATE_ENUM)values[0];
            return true;
        }

        /// <summary>
        /// Returns null when the reason entry is absent; otherwise it returns the string
        /// TryExtractValue writes, which the caller still checks for null or empty.
        /// </summary>
        private static string GetReason(SetPropertiesAction action)
        {
            if (!action.AdmPropertyList.ContainsEntry("adm-DenialOrCancelingReason"))
            {
                return null;
            }

            string reason;
            AdsPropertyEntry.TryExtractValue<string>(
                action.AdmPropertyList.GetEntryWithoutCloning("adm-DenialOrCancelingReason"),
                out reason);
            return reason;
        }
    }
}
