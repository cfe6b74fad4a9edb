/*
 * Describes the result of one rule-based group membership update: the added, removed and error
 * counts, the elapsed time and whether the update was cancelled. All of these are fixed at
 * construction. ExecuteAction does no work and returns null, so the action exists only to supply
 * display data. BuildOperationDisplayData picks a template with or without an error count, fills
 * in the group name, the enclosed counts and a duration text, and appends a cancellation marker
 * when needed. The duration text shows hours, minutes and seconds, falling back to milliseconds
 * when no larger unit is present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils.SystemLog;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq.Expressions;
using Daldalio.Adaxes.Resources;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using SpecificStrings = Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    internal class GroupMembershipUpdateSummaryAction : ActionBase
    {
        #region "Constructor"

        /// <summary>
        /// The values are copied into readonly fields and never change afterwards.
        /// </summary>
        public GroupMembershipUpdateSummaryAction(
            Int32 addedMembersCount,
            Int32 removedMembersCount,
            Int32 errorCount,
            TimeSpan lastUpdateDuration,
            Boolean isCancelled,
            ClientContext clientContext,
            Boolean pipelined)
            : base(clientContext, pipelined)
        {
            this.addedMembersCount = addedMembersCount;
            this.removedMembersCount = removedMembersCount;
            this.errorCount = errorCount;
            this.lastUpdateDuration = lastUpdateDuration;
            this.isCancelled = isCancelled;
        }

        #endregion

        #region "Public Members"

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // This literal must equal the one added in BuildOperationTypes, or the action would
            // not match its own reported type.
            const String operationType = "rule-based group updating summary";

            if (String.Compare(operationType, typeArg, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region "ActionBase Overrides"

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            const String operationType = "rule-based group updating summary";

            operationTypes.Add(operationType);
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            // Performs no directory operation; the summary is carried entirely by the constructor
            // values and the display data.
            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");


            // Counts are formatted with the invariant culture and then wrapped as property values
            // for display.
            String addedMembersCountString = addedMembersCount.ToString(CultureInfo.InvariantCulture);
            String addedMembersCountValueIcon = context.Formatter.EnclosePropertyValue(addedMembersCountString);

            String removedMembersCountString = removedMembersCount.ToString(CultureInfo.InvariantCulture);
            String removedMembersCountValueIcon = context.Formatter.EnclosePropertyValue(removedMembersCountString);

            String finalUpdateString;
            String durationValues = BuildLastUpdateDurationString();
            String groupName = context.GetTargetObjectDisplayName();
            // The error count appears only when it is non-zero, using the separate template with
            // one extra argument.
            if (errorCount == 0)
            {
                finalUpdateString = String.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.RuleBasedGroupUpdatingSummaryTemplate,
                    groupName,
                    addedMembersCountValueIcon,
                    removedMembersCountValueIcon,
                    durationValues);
            }
            else
            {
                String errorCountString = errorCount.ToString(CultureInfo.InvariantCulture);
                String errorCountValueIcon = context.Formatter.EnclosePropertyValue(errorCountString);

                finalUpdateString = String.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.RuleBasedGroupUpdatingSummaryWithErrorsTemplate,
                    groupName,
                    addedMembersCountValueIcon,
                    removedMembersCountValueIcon,
                    errorCountValueIcon,
                    durationValues);
            }

            // When cancelled, the localized cancellation text is appended in brackets after the
            // summary.
            if (this.isCancelled)
            {
                String cancelledResultTemplate = "{0} [{1}]";
                finalUpdateString = String.Format(
                                        CultureInfo.CurrentCulture,
                                        cancelledResultTemplate,
                                        finalUpdateString,
                                        Strings.OperationWasCanceled);

            }

            context.ResultBuilder.SetPrimaryItem(finalUpdateString);
        }

        private String BuildLastUpdateDurationString()
        {
            StringBuilder res = new StringBuilder();
            // Whole hours are taken by truncation, so 1.9 hours shows as 1.
            Int32 hours = (Int32)this.lastUpdateDuration.TotalHours;
            if (hours > 0)
            {
                res.AppendFormat(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    hours,
                    SpecificStrings.Strings.HoursString);
            }

            // After hours are shown, only the minutes remainder is used. Otherwise all minutes are
            // used, so 90 minutes with no hours shows as 90.
            Int32 minutes = (res.Length > 0)
                ? this.lastUpdateDuration.Minutes
                : (Int32)this.lastUpdateDuration.TotalMinutes;
            if (minutes > 0)
            {
                if (res.Length > 0)
                {
                    res.Append(" ");
                }
                res.AppendFormat(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    minutes,
                    SpecificStrings.Strings.MinutesString);
            }

            // The same rule applies to seconds. For example, 1:30 gives "1 min" from TotalMinutes
            // and then 30 from the Seconds component.
            Int32 seconds = (res.Length > 0)
                ? this.lastUpdateDuration.Seconds
                : (Int32)this.lastUpdateDuration.TotalSeconds;
            if (seconds > 0)
            {
                if (res.Length > 0)
                {
                    res.Append(" ");
                }
                res.AppendFormat(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    seconds,
                    SpecificStrings.Strings.SecondsString);
            }

            Int32 milliseconds = this.lastUpdateDuration.Milliseconds;
            // Milliseconds appear only when no larger unit was shown. For example, 0.25 s gives
            // "250" milliseconds.
            if (!(hours > 0 || minutes > 0 || seconds > 0) && milliseconds != 0)
            {
                res.AppendFormat(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    milliseconds,
                    SpecificStrings.Strings.MillisecondsString);
            }

            // A duration that produced no text, such as zero, is shown as 0 milliseconds.
            if (res.Length == 0)
            {
                res.AppendFormat(
                    CultureInfo.CurrentCulture,
                    "{0} {1}",
                    0,
                    SpecificStrings.Strings.MillisecondsString);
            }

            return res.ToString();
        }

        #endregion

        #region "Private"

        private readonly Int32 addedMembersCount = 0;
        private readonly Int32 removedMembersCount = 0;
        private readonly Int32 errorCount = 0;
        private readonly TimeSpan lastUpdateDuration = TimeSpan.Zero;
        private readonly Boolean isCancelled = false;

        #endregion

        /// <summary>
        /// A new qualified name is built on each access, using the class name in the Adaxes
        /// namespace.
        /// </summary>
        protected override System.Xml.XmlQualifiedName XsdTypeQualifiedName => new System.Xml.XmlQualifiedName("GroupMembershipUpdateSummaryAction", XmlSerializationHelper.AdaxesNamespace);

        protected override string CurrentVersion => "1.0";
    }
}
