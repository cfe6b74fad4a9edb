/*
 * Schedules or unschedules report delivery for the current user on a report scheduled-task target,
 * depending on the Unschedule flag. The flag selects the operation type string, the call made in
 * ExecuteAction and the display template. The schedule is held as an IAdmScheduledReportData
 * object and crosses to XML and directory storage through the ScheduleDataXml byte property, which
 * converts in both directions. WriteXml embeds those bytes as UTF-8 text in the scheduleReportData
 * element, and ReadXmlSubElement parses them back. A null schedule while unscheduling is shown as
 * all self-scheduled reports and is passed as null to the unschedule call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Reports.Schedule;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Provides methods to schedule and unschedule a report by target object.
    /// </summary>
    [DirectorySerializable]
    [ComVisible (true)]
    [XmlSchemaProvider ("GetSchema")]
    public class SelfScheduleReportAction : ActionBase, IAdmSelfScheduleReportAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelfScheduleReportAction"/> class.
        /// </summary>
        public SelfScheduleReportAction ()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelfScheduleReportAction"/> class.
        /// </summary>
        /// <param name="clientContext">The client context.</param>
        /// <param name="pipelined"><c>True</c> if used in command pipeline, <c>false</c> otherwise.</param>
        public SelfScheduleReportAction (ClientContext clientContext, bool pipelined)
            : base (clientContext, pipelined)
        {
        }

        #region IAdmSelfScheduleReportAction Members

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SelfScheduleReportAction"/> is unscheduling.
        /// </summary>
        [DirectorySerializableMember ("adm-IsUnscheduleReportAction")]
        public bool Unschedule
        {
            get { return unschedule; }
            set { unschedule = value; }
        }

        /// <summary>
        /// Null is a valid value: ReadXmlSubElement sets it for an empty element, and
        /// GetReportNamePart shows a null value during unscheduling as all self-scheduled reports.
        /// </summary>
        public IAdmScheduledReportData ScheduleData
        {
            get { return scheduleData; }
            set { scheduleData = value; }
        }

        #endregion

        #region IAdmAction Members

        /// <summary>
        /// Returns <see langword="true"/> if this action is of the specified type and is apllicable for the specified target object.
        /// </summary>
        /// <param name="typeArg"> Operation type in the form of pre-defined strings.</param>
        /// <param name="targetObjectArg">
        /// Target object that will be passed to further Validate or Execute1 function call.
        /// </param>
        public override bool IsOperationOfType (IAdmTop targetObjectArg, string typeArg)
        {
            // Only the type matching the current flag returns true, compared case-insensitively;
            // the target object is ignored and no base type is checked.
            if (Unschedule)
                return string.Compare ("self-unschedule report", typeArg,
                             StringComparison.OrdinalIgnoreCase) == 0;
            return string.Compare ("self-schedule report", typeArg,
                       StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        #region AdmActionBase Overrides

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        #endregion

        #region IXmlSerializable Members

        public override void WriteXml (XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException ("writer");

            // The attribute is written before base.WriteXml, so it lands on the start element
            // ahead of any child content the base class writes.
            XmlSerializationHelper.WriteBoolAttribute (writer, attrUnschedule, null, Unschedule);

            base.WriteXml (writer);

            // XmlTextWriter.BaseStream returns null. ??? WHY ??? So we cannot write to the underlying stream
            // let's manage this issue ourselves.

            string scheduleDataString = string.Empty;
            // The ScheduleDataXml getter serializes on every read, so this reflects the current
            // ScheduleData; null data still produces an element, with empty text.
            byte[] scheduleDataBytes = ScheduleDataXml;

            if (scheduleDataBytes != null)
                scheduleDataString = new UTF8Encoding (false).GetString (scheduleDataBytes);

            writer.WriteElementString (tagScheduleReportData, XmlSerializationHelper.AdaxesNamespace, scheduleDataString);
        }

        /// <summary>
        /// Named by the XmlSchemaProvider attribute; it registers the shared core schema and
        /// returns the qualified type name this class serializes as.
        /// </summary>
        public static XmlQualifiedName GetSchema (XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException ("schemas");

            schemas.Add (XmlSerializationHelper.AdaxesCoreSchema);
            return xsdTypeQualifiedName;
        }

        #endregion

        #region AdmActionBase Overrides

        protected override void ReadXmlAttributes (XmlReader reader, object state)
        {
            base.ReadXmlAttributes (reader, state);
            // A missing attribute reads as false, so XML without it deserializes as a schedule
            // action.
            Unschedule = XmlSerializationHelper.ReadBoolAttribute (reader, attrUnschedule, null, false);
        }

        protected override bool ReadXmlSubElement (XmlReader reader, object state)
        {
            // Elements known to the base class are handled first; only unrecognized ones are
            // checked here.
            if (base.ReadXmlSubElement (reader, state))
                return true;

            if (reader.IsStartElement (tagScheduleReportData, XmlSerializationHelper.AdaxesNamespace))
            {
                string scheduleReportDataXmlStr = reader.ReadString ();

                // An empty string (even a tag) means that the schedule report data is not set,
                // i.e. to unschedule all reports.
                if (!string.IsNullOrEmpty (scheduleReportDataXmlStr))
                {
                    var encoding = new UTF8Encoding (false);
                    // The text is turned back into UTF-8 bytes and passed through the
                    // ScheduleDataXml setter, which parses it with this action's ClientContext and
                    // Pipelined values as they are at read time.
                    ScheduleDataXml = encoding.GetBytes (scheduleReportDataXmlStr);
                }
                else
                    ScheduleData = null;

                // Returns true in both branches, marking the element as consumed.
                return true;
            }

            return false;
        }

        protected override void BuildOperationTypes (IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
                throw new ArgumentNullException ("operationTypes");

            // Adds exactly one type, the same one that IsOperationOfType accepts; no base types
            // are added.
            if (Unschedule)
            {
                operationTypes.Add ("self-unschedule report");
                return;
            }

            operationTypes.Add ("self-schedule report");
        }

        protected override object ExecuteAction (IAdmTop targetObject)
        {
            if (targetObject == null)
                throw new ArgumentNullException ("targetObject");

            CheckTargetObject (targetObject, true);

            // The target must implement IAdmReportScheduledTaskSelfService; otherwise the
            // InvalidCastException names the required interface.
            var reportTask = targetObject as IAdmReportScheduledTaskSelfService;
            if (reportTask == null)
                throw new InvalidCastException (string.Format (CultureInfo.CurrentCulture,
                    Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                    typeof (IAdmReportScheduledTaskSelfService)));

            // Unscheduling returns the result of UnscheduleForCurrentUser to the caller, while
            // scheduling returns null after the call.
            if (Unschedule)
                return reportTask.UnscheduleForCurrentUser (ScheduleData);

            reportTask.ScheduleForCurrentUser (ScheduleData);
            return null;
        }

        /// <summary>
        /// The primary item is the present-tense template chosen by Unschedule, filled with the
        /// report-name part and the target name. Example: when scheduling report R for target T in
        /// a non-object-type format, the report-name template wraps R's formatted name and the
        /// schedule-name template wraps T's display name.
        /// </summary>
        protected override void BuildOperationDisplayData (BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull (context, "context");

            // Name.
            string reportNamePart = GetReportNamePart (context);

            // Target object name.
            string targetName = context.GetTargetObjectDisplayName (ObjectDisplayNameOptions.None);
            // With ObjTypeFormat the display name is used as is; otherwise it is wrapped in the
            // schedule-name template.
            if (!context.ObjTypeFormat)
            {
                targetName = string.Format (CultureInfo.CurrentCulture,
                    ActionNameTemplates.SelfScheduleReportsScheduleNameTemplate, targetName);
            }

            // Primary.
            string template = Unschedule
                ? ActionNameTemplates.SelfUnscheduleReportPresentCapitalized
                : ActionNameTemplates.SelfScheduleReportPresentCapitalized;
            context.ResultBuilder.SetPrimaryItem (
                string.Format (CultureInfo.CurrentCulture, template, reportNamePart, targetName), null);
        }

        #endregion

        #region Operation data

        /// <summary>
        /// Gets or sets the schedule data serialized as an array of bytes.
        /// </summary>
        [DirectorySerializableMember ("adm-ScheduledReportData")]
        internal byte[] ScheduleDataXml
        {
            // Serialized fresh on each get via ConvertToPropertyValue, so there is no cached byte
            // copy to keep in sync.
            get
            {
                if (scheduleData == null) return null;
                return AdmScheduledReportData.ConvertToPropertyValue (scheduleData, false);
            }
            set
            {
                // Null bytes clear the schedule rather than creating an empty data object.
                if (value == null)
                {
                    scheduleData = null;
                    return;
                }

                var data = new AdmScheduledReportData ();
                // The new object is built and filled before it is assigned, so a parse that throws
                // leaves the previous scheduleData in place.
                data.InitFromPropertyValue (ClientContext, Pipelined, value);
                scheduleData = data;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Handles three cases. Unscheduling with no data returns the fixed "all self-scheduled
        /// reports" resource, without the report-name template. Missing data or a missing report
        /// gives the enclosed not-available text. Otherwise the report's configuration-object name
        /// is formatted. The last two cases are wrapped in the report-name template.
        /// </summary>
        private string GetReportNamePart (BuildDisplayDataContext context)
        {
            // Unschedule all reports - resource 'all self-scheduled reports'
            if (Unschedule && ScheduleData == null)
            {
                return ActionNameTemplates.SelfScheduleReportsAllSelfScheduledReports;
            }

            // Or just display report name.
            string reportName;
            // Scheduling with null data also reaches this branch, so it displays the not-available
            // text rather than "all reports".
            if (ScheduleData == null || ScheduleData.Report == null)
            {
                reportName = Strings.NotAvailable;
                reportName = context.Formatter.EncloseObjectName (reportName);
            }
            else
            {
                ObjectNameFormattingOptions options = ObjectNameFormattingOptions.UseObjectTypeName;
                // Both formats include the object type name; XML output adds formatted-message
                // markup, and plain output adds enclosing symbols instead.
                if (context.IsXmlFormat)
                {
                    options |= ObjectNameFormattingOptions.FormattedMessageXml;
                }
                else
                {
                    options |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
                }
                reportName = ObjectNameHelper.GetConfigObjectName ((IADs) ScheduleData.Report, options, "Reports");
            }

            return string.Format (CultureInfo.CurrentCulture,
                ActionNameTemplates.SelfScheduleReportsReportNameTemplate, reportName);
        }

        #endregion

        #region Constants

        private const string currentVersion = "1.0";
        private const string xsdType = "SelfScheduleReportAction";

        /// <summary>
        /// These XML names must match between WriteXml and the two read overrides, or the values
        /// will not round-trip.
        /// </summary>
        private const string attrUnschedule = "unschedule";
        private const string tagScheduleReportData = "scheduleReportData";

        private static readonly XmlQualifiedName xsdTypeQualifiedName =
            new XmlQualifiedName (xsdType, XmlSerializationHelper.AdaxesNamespace);

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields; scheduleData is the only stored form of the schedule, and
        /// ScheduleDataXml derives from it and replaces it.
        /// </summary>
        private bool unschedule;
        private IAdmScheduledReportData scheduleData;

        #endregion
    }
}
