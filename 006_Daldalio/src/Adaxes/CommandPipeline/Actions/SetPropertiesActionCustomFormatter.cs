/*
 * Offers special wording for SetProperties actions that plain property listing would describe
 * poorly. TryFormat runs each registered formatter in turn and returns the first text produced;
 * currently the only one handles approval request state changes. That formatter checks that the
 * target is an approval request and that the action sets a single approval state. It then picks a
 * tense and capitalization template for approve, deny or cancel, fills in the operation being
 * approved and, for deny or cancel, appends the stated reason. Any failure leaves the caller to
 * format the action its usual way.
 */
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    internal abstract class SetPropertiesActionCustomFormatter
    {
        /// <summary>
        /// Formatters are tried in this order, and the first success wins.
        /// </summary>
        private static readonly SetPropertiesActionCustomFormatter[] formatters = new SetPropertiesActionCustomFormatter[]
            {
                new SetApprovalRequestStateCustomFormatter()
            };


        /// <summary>
        /// An exception in one formatter is swallowed so the next one is tried; when none succeeds,
        /// result is null and false is returned.
        /// </summary>
        public static bool TryFormat(SetPropertiesAction action,
            BuildOperationNameContext context, out string result)
        {
            foreach (SetPropertiesActionCustomFormatter formatter in formatters)
            {
                try
                {
                    if (formatter.TryFormatCore(action, context, out result))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            result = null;
            return false;
        }

        protected abstract bool TryFormatCore(SetPropertiesAction action,
            BuildOperationNameContext context, out string result);


        /// <summary>
        /// Returns null when the property list has no entry of that name, since Item reports a
        /// missing entry by throwing a COMException.
        /// </summary>
        private static IADsPropertyEntry GetPropertyEntry(
            SetPropertiesAction action, string propertyName)
        {
            try
            {
                return (IADsPropertyEntry)((IADsPropertyList)action.PropertyList).Item(propertyName);
            }
            catch (COMException)
            {
            }
            return null;
        }

        /// <summary>
        /// Recognises writes of the approval state attribute on an approval request and describes
        /// them as approving, denying or canceling the requested operation.
        /// </summary>
        private sealed class SetApprovalRequestStateCustomFormatter : SetPropertiesActionCustomFormatter
        {
            private const int HResultPropertyNotFound = -2147463155;

            /// <summary>
            /// Returns false without text when the target is not an approval request, the state
            /// cannot be read, or the state is none of approved, denied or canceled, including
            /// pending.
            /// </summary>
            protected override bool TryFormatCore(SetPropertiesAction action,
                BuildOperationNameContext context, out string result)
            {
                OperationNameFormatter formatter = context.Formatter;

                IAdmApprovalRequest approvalRequest = context.TargetObject as IAdmApprovalRequest;
                if (approvalRequest == null)
                {
                    result = null;
                    return false;
                }

                ADM_APPROVALSTATE_ENUM approvalState;
                if (!TryGetApprovalState(action, out approvalState))
                {
                    result = null;
                    return false;
                }

                string template;
                switch (approvalState)
                {
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
                        template = GetApproveTemplate(context);
                        break;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
                        template = GetDenyTemplate(context);
                        break;
                    case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
                        template = GetCancelTemplate(context);
                        break;
                    default:
                        result = null;
                        return false;
                }

                StringBuilder sb = new StringBuilder();

                // The description is read from the request; if that fails the text still gets
                // built with the "not available" string in its place.
                string operationDescription;
                try
                {
                    operationDescription = approvalRequest.DescriptionOfOperationToApprove;
                }
                catch (Exception)
                {
                    operationDescription = Strings.NotAvailable;
                }
                sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, template,
                    formatter.EnclosePropertyValue(operationDescription));

                // Only denial and cancellation carry a reason; it is appended after a space and
                // omitted when absent or empty.
                if (approvalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED ||
                    approvalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED)
                {
                    string denialOrCancelingReason = GetDenialOrCancelingReason(action);
                    if (!string.IsNullOrEmpty(denialOrCancelingReason))
                    {
                        sb.Append(" "); // space between
                        sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                            ActionNameTemplates.ReasonTemplate,
                            formatter.EnclosePropertyValue(denialOrCancelingReason));
                    }
                }

                result = sb.ToString();
                return true;
            }

            /// <summary>
            /// A missing reason property yields null, so no reason text is added; any other failure
            /// yields "not available" so the reader sees that a reason existed but could not be
            /// read.
            /// </summary>
            private static string GetDenialOrCancelingReason(SetPropertiesAction action)
            {
                try
                {
                    return action.GetValueFromPropertyList<string>(
                        Daldalio.Adaxes.Ldap.AttributeNames.AdmDenialOrCancelingReason);
                }
                catch (COMException comEx)
                {
                    if (comEx.ErrorCode == HResultPropertyNotFound)
                    {
                        return null;
                    }
                    return Strings.NotAvailable;
                }
                catch (Exception)
                {
                    return Strings.NotAvailable;
                }
            }

            /// <summary>
            /// Succeeds only for a single-valued update of the approval state that extracts as int;
            /// every other case returns false, and the pending value in result is just a
            /// placeholder.
            /// </summary>
            private static bool TryGetApprovalState(
                SetPropertiesAction action, out ADM_APPROVALSTATE_ENUM result)
            {
                IADsPropertyEntry propEntry = GetPropertyEntry(action, Daldalio.Adaxes.Ldap.AttributeNames.AdmApprovalState);

                if (propEntry == null)
                {
                    result = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
                    return false;
                }

                // Entries with any other control code than update are not treated as a state
                // change.
                if (propEntry.ControlCode !=
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    result = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
                    return false;
                }

                int[] values;
                try
                {
                    values = AdsPropertyEntry.ExtractRawValues<int>(propEntry, false);
                }
                catch (InvalidCastException)
                {
                    result = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
                    return false;
                }

                // Zero or several values cannot name one state, so the custom wording is not used.
                if (values.Length != 1)
                {
                    result = ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
                    return false;
                }

                result = (ADM_APPROVALSTATE_ENUM)values[0];
                return true;
            }

            /// <summary>
            /// Two flags select one of four templates, with continuous checked first: continuous
            /// and not capitalized gives the continuous template, neither flag gives the present
            /// one.
            /// </summary>
            private static string GetApproveTemplate(BuildOperationNameContext context)
            {
                if (context.FormatWrapper.IsContinuous)
                {
                    if (context.FormatWrapper.IsCapitalized)
                    {
                        return ActionNameTemplates.ApproveOperationContinuousCapitalizedTemplate;
                    }
                    return ActionNameTemplates.ApproveOperationContinuousTemplate;
                }
                if (context.FormatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.ApproveOperationPresentCapitalizedTemplate;
                }
                return ActionNameTemplates.ApproveOperationPresentTemplate;
            }

            /// <summary>
            /// Same selection as for approval, over the deny templates.
            /// </summary>
            private static string GetDenyTemplate(BuildOperationNameContext context)
            {
                if (context.FormatWrapper.IsContinuous)
                {
                    if (context.FormatWrapper.IsCapitalized)
                    {
                        return ActionNameTemplates.DenyOperationContinuousCapitalizedTemplate;
                    }
                    return ActionNameTemplates.DenyOperationContinuousTemplate;
                }
                if (context.FormatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.DenyOperationPresentCapitalizedTemplate;
                }
                return ActionNameTemplates.DenyOperationPresentTemplate;
            }

            /// <summary>
            /// Same selection as for approval, over the cancel templates.
            /// </summary>
            private static string GetCancelTemplate(BuildOperationNameContext context)
            {
                if (context.FormatWrapper.IsContinuous)
                {
                    if (context.FormatWrapper.IsCapitalized)
                    {
                        return ActionNameTemplates.CancelOperationContinuousCapitalizedTemplate;
                    }
                    return ActionNameTemplates.CancelOperationContinuousTemplate;
                }
                if (context.FormatWrapper.IsCapitalized)
                {
                    return ActionNameTemplates.CancelOperationPresentCapitalizedTemplate;
                }
                return ActionNameTemplates.CancelOperationPresentTemplate;
            }
        }
    }
}
