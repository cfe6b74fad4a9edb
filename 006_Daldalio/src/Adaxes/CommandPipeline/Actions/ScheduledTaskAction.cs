/*
 * Defines a pipeline action that refers to a scheduled task by its GUID and shows it by name. The
 * GUID is written as the scheduledTaskID attribute, and the name as an optional element. The name
 * is looked up in the directory when it is first read with no stored value, and the braced GUID is
 * used when nothing is found. ExecuteAction only checks its argument and returns null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class ScheduledTaskAction : ActionBase, Interop.Adsi.ScheduledTasks.IAdmScheduledTaskAction
    {
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("ScheduledTaskAction", XmlSerializationHelper.AdaxesNamespace);

        private Guid scheduledTaskId;
        private string scheduledTaskName;

        public ScheduledTaskAction()
        {
        }

        public ScheduledTaskAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        #region IAdmScheduledTaskAction Members

        public string ScheduledTaskId
        {
            get
            {
                // The braced "B" form is also what ScheduledTaskName and GetScheduledTaskName fall
                // back to.
                return scheduledTaskId.ToString("B");
            }
            set
            {
                scheduledTaskId = new Guid(value);
            }
        }

        public string ScheduledTaskName
        {
            get
            {
                // A non-empty lookup result is cached in the field. An empty result is not cached,
                // so the lookup runs again on the next read.
                if (string.IsNullOrEmpty(scheduledTaskName))
                {
                    scheduledTaskName = GetScheduledTaskName();
                }

                // The getter never returns an empty string: when no name is found it returns the
                // braced GUID.
                return string.IsNullOrEmpty(scheduledTaskName)
                    ? scheduledTaskId.ToString("B")
                    : scheduledTaskName;
            }
            set
            {
                scheduledTaskName = value;
            }
        }

        #endregion

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            return string.Compare("scheduled task", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return "1.0"; }
        }

        private const string attrId = "scheduledTaskID";
        private const string tagName = "scheduledTaskName";

        private const string xsdType = "ScheduledTaskAction";

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The GUID attribute is written before base.WriteXml because XmlWriter requires
            // attributes to come before child content.
            XmlSerializationHelper.WriteGuidAttribute(writer, ScheduledTaskAction.attrId,
                null, this.ScheduledTaskGuid);

            base.WriteXml(writer);

            // Reading ScheduledTaskName here can start the directory lookup, so serializing can
            // hit the directory.
            if (!string.IsNullOrEmpty(ScheduledTaskName))
            {
                writer.WriteElementString(tagName, XmlSerializationHelper.AdaxesNamespace,
                                                ScheduledTaskName);
            }
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return ScheduledTaskAction.xsdTypeQualifiedName;
        }

        protected override void ReadXmlPrepare(out object state)
        {
            base.ReadXmlPrepare(out state);

            this.ScheduledTaskName = string.Empty;
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            // The attribute is read into ScheduledTaskGuid, the same field that ScheduledTaskId
            // formats and parses.
            this.ScheduledTaskGuid = XmlSerializationHelper.ReadGuidAttribute(reader,
                ScheduledTaskAction.attrId, null, true);
        }

        #region Implementation of ActionBase

        protected override void BuildOperationTypes(IAdmTop targetObject, System.Collections.Generic.IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("scheduled task");
        }

        /// <summary>
        /// Only checks for a null target and returns null; this action does nothing against the
        /// target object.
        /// </summary>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            string taskName = !string.IsNullOrEmpty(ScheduledTaskName)
                ? ScheduledTaskName
                : Resources.Strings.NotAvailable;
            string result = string.Format(CultureInfo.CurrentCulture, Resources.ActionNameTemplates.RunScheduledTaskPresentCapitalized,
                context.Formatter.EncloseObjectName(taskName), context.GetTargetObjectDisplayName());

            context.ResultBuilder.SetPrimaryItem(result);
        }

        #endregion Implementation of ActionBase

        /// <summary>
        /// Directory-serialized view of the task ID; it shares the field behind the string
        /// ScheduledTaskId.
        /// </summary>
        [DirectorySerializableMember("adm-ScheduledTaskID")]
        protected Guid ScheduledTaskGuid
        {
            get { return scheduledTaskId; }
            set { scheduledTaskId = value; }
        }

        /// <summary>
        /// Searches for the task by ID and builds its display name relative to the ScheduledTasks
        /// container. An InvalidOperationException from the search yields the braced ID; any other
        /// failure, in the search or in building the name, yields an empty string, so the
        /// ScheduledTaskName getter tries again later.
        /// </summary>
        private string GetScheduledTaskName()
        {
            Adsi.Search.AdmSearchResult taskResult;

            try
            {
                taskResult = ScheduledTaskQueries.FindTaskById(ScheduledTaskId);
            }
            catch (InvalidOperationException)
            {
                return ScheduledTaskId;
            }
            catch (Exception)
            {
                return string.Empty;
            }

            try
            {
                Adsi.AdsPath adsPath = Backend.BackendInfo.GetContainerPath("ScheduledTasks");
                return DisplayNameBuilder
                    .GetConfigObjectName(new Ldap.DN(taskResult.AdsPath.DN), new Ldap.DN(adsPath.DN));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
