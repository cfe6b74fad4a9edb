/*
 * Runs report generation as a two-stage pipelined action. In the start stage, the target report
 * generates its items and they are returned at once. A thread-pool task then polls those items
 * until they complete, abort or time out, and executes a finish operation. The finish stage
 * replays the stored generation log as execution events, then reports or rethrows the recorded
 * exception. Stage, arguments, log and exception are packed into one XML string (SerializedXml),
 * which serves as both the directory member value and the text of this action's own XML element,
 * so reading must follow the writer's element order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using DateTime = System.DateTime;
using String = System.String;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Directory.Serialization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	#region GenerateReportAction

	/// <summary>
	/// Generate report action.
	/// </summary>
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class GenerateReportAction : ActionBase, IAdmGenerateReportAction
	{
		#region public
		
		#region construction

		/// <summary>
		/// Initializes a new instance of the <see cref="GenerateReportAction"/> class
		/// </summary>
		public GenerateReportAction()
		{
            // Empty.
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GenerateReportAction"/> class
		/// </summary>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">Whether the action is pipelined.</param>
		public GenerateReportAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
            // Empty.
		}

		#endregion

		#region IAdmGenerateReportAction Members

		/// <summary>
		/// Gets or sets stage of action
		/// </summary>
		public ADM_GENERATEREPORTACTIONSTAGE_ENUM Stage
		{
			// Stage selects the operation type, the execution path and the display template, and
			// is stored as an integer in SerializedXml.
			get { return this.stage; }
			set { this.stage = value; }
		}

		/// <summary>
		/// Gets or sets arguments of report
		/// </summary>
		public IAdmReportArguments Arguments
		{
			// The arguments are passed unchanged to the report's Generate call and to the queued
			// finish work; their ReportId is stored next to them in SerializedXml.
			get { return this.args; }
			set { this.args = value; }
		}

		/// <summary>
		/// Gets or sets generation log
		/// </summary>
		public IAdmExecutionLogEntryCollection Log
		{
			// Entries held here are raised as execution events when the finish stage runs.
			get { return this.log; }
			set { this.log = value; }
		}

        /// <summary>
        /// Gets or sets exception raised while gernerating report.
        /// </summary>
        /// <value>System.Exception</value>
        public object Exception
        {
            get { return this.exception; }
            // The setter casts, so a value that is not an Exception throws InvalidCastException,
            // while null clears the stored exception.
            set { this.exception = (Exception)value; }
        }

		#endregion public

		#endregion public

		#region Command

		/// <summary>
		/// Method that gets operation types
		/// </summary>
		/// <param name="targetObjectArg">Target object</param>
		/// <param name="typeArg">operation type</param>
		/// <returns>true if action is operation with specify type</returns>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// These strings must stay identical to the ones BuildOperationTypes adds; the
			// comparison ignores case, so "Generate Report Start" also matches, and any other
			// stage matches nothing.
			switch (this.Stage)
			{
				case ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_START:
					{
						return (String.Compare("generate report start", typeArg, StringComparison.OrdinalIgnoreCase) == 0);
					}
				case ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_FINISH:
					{
						return (String.Compare("generate report finish", typeArg, StringComparison.OrdinalIgnoreCase) == 0);
					}
				default:
					{
						return false;
					}
			}
		}

		/// <summary>
		/// This method actually does the command execution and returns the result.
		/// </summary>
		/// <param name="targetObject">the target object.</param>
		/// <returns>The command result.</returns>
		protected override object ExecuteAction(IAdmTop targetObject)
		{
		    if (targetObject == null)
		    {
		        throw new ArgumentNullException("targetObject");
		    }

			// Start performs the generation and returns the list items; finish only reports what
			// an earlier generation recorded.
			switch (this.Stage)
			{
				case ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_START:
					{
                        return GenerateReport(targetObject);
					}
                case ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_FINISH:
					{
						// The log is replayed before the exception is examined, so its entries
						// reach the client even when this stage then throws.
						this.CopyExecutionLog();
                        if (this.exception != null)
                        {
                            // An aborted generation becomes a single error entry carrying the
                            // exception message, and the stage returns null instead of failing.
                            if (this.exception is ListItemsGenerationAbortedException)
                            {
                                ExecutionEventOccurEventArgs e =
                                    new ExecutionEventOccurEventArgs
                                        (new AdmExecutionLogEntry(1, MessageType.Error, this.exception.Message, null));
                                OnExecutionEventOccur(e);
                            }
                            else
                            {
                                // Any other recorded exception makes the finish stage fail with
                                // that exception.
                                throw exception;
                            }
                        }
						return null;
					}
				default:
					{
						// Only the start and finish stage values are valid here.
						Debug.Assert(false);
						throw new System.InvalidOperationException();
					}
			}
		}

		/// <summary>
		/// The implementation must write contained operations.
		/// </summary>
		/// <param name="context">The context.</param>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
            ExceptionHelper.ThrowIfNull(context, "context");

            string recipientDisplayName = null;
		    bool starting;
            string actionDisplayName;

            try
            {
                // Any failure while resolving the recipient or its name is swallowed, so display
                // data is still built with the template that has no recipient.
                var recipient = GetRecipient();
                if (recipient != null)
                {
                    recipientDisplayName = context.DisplayDataHelper.GetObjectDisplayName(recipient, ObjectDisplayNameOptions.None);
                }
            }
            catch (Exception)
            {
                recipientDisplayName = null;
            }

            // The stage picks between the start and finish variants of each template.
            starting = (this.Stage == ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_START);

            var objectDisplayName = context.GetTargetObjectDisplayName(ObjectDisplayNameOptions.None);

            // Unless ObjTypeFormat is set, the target name is first wrapped in the generate-report
            // name template before being placed into the action template.
            if (!context.ObjTypeFormat)
            {
                objectDisplayName = String.Format(CultureInfo.CurrentCulture, Resources.ActionNameTemplates.GenerateReportNameTemplate, objectDisplayName);
            }
            
            // GetRecipient returns null when the recipient is the connected user, so that case
            // also uses the single-argument template.
            if (!String.IsNullOrEmpty(recipientDisplayName))
			{
                var template = starting ?
                    Resources.ActionNameTemplates.GenerateReportPresentCapitalizedStartDiffRecipeint :
                    Resources.ActionNameTemplates.GenerateReportPresentCapitalizedFinishDiffRecipeint;

                actionDisplayName = String.Format(CultureInfo.CurrentCulture, template, objectDisplayName, recipientDisplayName);
			}
			else
            {
                var template = starting ?
                    Resources.ActionNameTemplates.GenerateReportPresentCapitalizedStart :
                    Resources.ActionNameTemplates.GenerateReportPresentCapitalizedFinish;

                actionDisplayName = String.Format(CultureInfo.CurrentCulture, template, objectDisplayName);
			}

            context.ResultBuilder.SetPrimaryItem(actionDisplayName);
		}
		
		#endregion Public

		#region Private
		#region ExecuteFinishActionParams class

		/// <summary>
		/// ExecuteFinishActionParams class
		/// </summary>
		private sealed class ExecuteFinishActionParams
		{
			/// <summary>
			/// Carries the pipelined report, its arguments and the list items as the single state
			/// object that ThreadPool.QueueUserWorkItem hands to ExecuteFinishAction; only the
			/// report is checked here, and a null item list is rejected later inside the logged
			/// callback.
			/// </summary>
			private readonly AdmObjectPipelined report;
			private readonly IAdmListItems itemEnum;
			private readonly IAdmReportArguments reportArguments;

			public ExecuteFinishActionParams(AdmObjectPipelined report, IAdmReportArguments reportArguments, IAdmListItems itemEnum)
			{
				this.report = report ?? throw new ArgumentNullException("report");
				this.itemEnum = itemEnum;
				this.reportArguments = reportArguments;
			}

			public AdmObjectPipelined Report
			{
				get { return this.report; }
			}

			public IAdmListItems ItemEnum
			{
				get { return this.itemEnum; }
			}

			public IAdmReportArguments ReportArguments
			{
				get { return this.reportArguments; }
			}
		} // class ExecuteFinishActionParams
		#endregion ExecuteFinishActionParams class

		/// <summary>
		/// The same qualified name is returned by GetSchema and by XsdTypeQualifiedName, so the
		/// schema type and the written type agree.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName
            (xsdType, XmlSerializationHelper.AdaxesCoreNamespace);

		private const string currentVersion = "1.0";

		/// <summary>
		/// Name of the element that carries the whole SerializedXml string inside this action's
		/// XML.
		/// </summary>
		private const string xmlElementSerializedXmlData = "serializedXmlData";

		private const string xsdType = "GenerateReportAction";

		/// <summary>
		/// The names below form the layout of SerializedXml; the getter and setter must use the
		/// same names in the same order.
		/// </summary>
		private const string xmlAttributeStage = "stage";

		private const string xmlAttributeReportId = "reportID";

		private const string xmlElementSerializedData = "serializedData";

		private const string xmlElementArguments = "args";

		private const string xmlElementLog = "log";

		private const string xmlElementException = "excpetion";

		private IAdmReportArguments args;

		private IAdmExecutionLogEntryCollection log;

        private Exception exception;

		private ADM_GENERATEREPORTACTIONSTAGE_ENUM stage;

		/// <summary>
		/// Writes action xml representation to <paramref name="writer"/>.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Base content is written first, mirroring ReadXmlSubElement, which offers each
			// element to the base class before checking for the serialized-data element.
			base.WriteXml(writer);

			// The serialized string is written as element text, so its markup is escaped rather
			// than nested as child elements.
			writer.WriteElementString(xmlElementSerializedXmlData, XmlSerializationHelper.AdaxesCoreNamespace, SerializedXml);
		}

		/// <summary>
		/// Returns xml schema.
		/// </summary>
		/// <param name="schemas">Schemas collection to add the Adaxes schema to.</param>
		/// <returns>Xml qualified name for this xml schema type.</returns>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			// The core schema set is added so the returned type name can be resolved against it.
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
		}

		/// <summary>
		/// Reads specific xml element from <paramref name="reader"/>
		/// and assigns it to the action properties.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="state">The state.</param>
		/// <returns>True if element was read, otherwise false.</returns>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}
			if (reader.IsStartElement(xmlElementSerializedXmlData, XmlSerializationHelper.AdaxesCoreNamespace))
			{
                // ReadString returns the element's text, which is then parsed by the SerializedXml
                // setter.
                SerializedXml = reader.ReadString();
				return true;
			}

			// Unrecognised elements are reported as not read, leaving them to the caller.
			return false;
		}

		/// <summary>
		/// Gets the type name.
		/// </summary>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get
			{
				return xsdTypeQualifiedName;
			}
		}

		/// <summary>
		/// Gets the current format version.
		/// </summary>
		protected override string CurrentVersion
		{
			get
			{
				return currentVersion;
			}
		}

		/// <summary>
		/// Produces the base operation this action is based on.
		/// </summary>
		/// <param name="targetObject">the target object.</param>
		/// <param name="operationTypes">The list where operation types should be added.</param>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

			switch (this.Stage)
			{
				case ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_START:
					{
                        // Any other stage adds no operation type.
                        operationTypes.Add("generate report start");
						break;
					}
				case ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_FINISH:
					{
                        operationTypes.Add("generate report finish");
						break;
					}
			}
		}
		#endregion Commend

		#region Serialize, deserialize arguments and log

		/// <summary>
		/// Gets and sets action arguments string
		/// </summary>
		/// <value>Xml string</value>
		/// <exception cref="AdsiException">Fails with simple wrapper to AdsException, if arguments contain unsupported for serialize types.</exception>
		[DirectorySerializableMember("adm-SerializedXmlData")]
		internal string SerializedXml
		{
			get
			{
				// Produces a serializedData root with stage and reportID attributes and args, log
				// and exception children in that order; an absent value leaves its child empty so
				// the reader can tell it apart.
				using (MemoryStream memStream = new MemoryStream())
				{
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Encoding = Encoding.UTF8;
					// Without indentation no whitespace nodes sit between the children, which the
					// setter relies on when it steps from one child to the next with a single
					// Read.
					settings.Indent = false;
					// Character checking is off, so characters that XML forbids in arguments or
					// log text are written instead of raising an error.
					settings.CheckCharacters = false;
					using (XmlWriter xmlWriter = XmlWriter.Create(memStream, settings))
					{
						xmlWriter.WriteStartElement(xmlElementSerializedData);
                        XmlSerializationHelper.WriteIntAttribute(xmlWriter, xmlAttributeStage, null, (int)this.Stage);
						// With no arguments the reportID attribute is written as an empty string.
						string reportId = string.Empty;
						if (this.args != null)
						{
							reportId = args.ReportId;
						}
						xmlWriter.WriteAttributeString(xmlAttributeReportId, reportId);

						xmlWriter.WriteStartElement(xmlElementArguments);
						// Arguments and log are written only when they implement IXmlSerializable;
						// otherwise their element stays empty and reads back as null.
						IXmlSerializable xmlArgs = this.args as IXmlSerializable;
						if (xmlArgs != null)
						{
							xmlArgs.WriteXml(xmlWriter);
						}
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement(xmlElementLog);
						IXmlSerializable xmlLog = this.log as IXmlSerializable;
						if (xmlLog != null)
						{
							xmlLog.WriteXml(xmlWriter);
						}
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement(xmlElementException);
						if (exception != null)
						{
							// The exception is stored as a base64 serialized object inside its
							// element.
							XmlSerializationHelper.WriteSerializedObjectAsBase64(xmlWriter, exception);
						}
						xmlWriter.WriteEndElement();

						xmlWriter.WriteEndElement();
					}

					// ToArray runs after the writer's using block has ended, so everything the
					// writer produced has already been flushed into the stream.
					byte[] buf = memStream.ToArray();
					return System.Text.Encoding.UTF8.GetString(buf);
				}
			}
			set
			{
				// A null or empty value clears the arguments and log and returns without reading
				// anything.
				if (String.IsNullOrEmpty(value))
				{
					args = null;
					log = null;
					return;
				}

				using (MemoryStream memStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value)))
				{
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.ValidationType = ValidationType.None;
					settings.IgnoreComments = true;
					settings.CheckCharacters = false;

					using (XmlReader xmlReader = XmlReader.Create(memStream, settings))
					{
						// Positions the reader on the root so its attributes can be read.
						xmlReader.ReadToFollowing(xmlElementSerializedData);
                       
						int iActionStage = XmlSerializationHelper.ReadIntAttribute(xmlReader,xmlAttributeStage, null, true);
						// Stage numbers that are not members of the enum are rejected before they
						// are assigned.
						ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_GENERATEREPORTACTIONSTAGE_ENUM), iActionStage);
						Stage = (ADM_GENERATEREPORTACTIONSTAGE_ENUM)iActionStage;

						string reportId = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeReportId, null, true);

						// The args element must be the first child, as the getter writes it.
						xmlReader.ReadToDescendant(xmlElementArguments);
						// An empty args element means no arguments were serialized.
						if (xmlReader.IsEmptyElement)
						{
							args = null;
						}
						else
						{
                            // Arguments are rebuilt with the stored report id and this action's
                            // ClientContext, then read their own content.
                            var rargs = new AdmReportArguments(reportId, this.ClientContext);
							rargs.ReadXml(xmlReader);
							args = rargs;
						}
						// A single Read moves on to the log element; this depends on no whitespace
						// lying between the children.
						xmlReader.Read();

						if (xmlReader.IsEmptyElement)
						{
							log = null;
						}
						else
						{
							AdmExecutionLogEntryCollection elog = new AdmExecutionLogEntryCollection();
							elog.ReadXml(xmlReader);
							log = elog;
						}
						xmlReader.Read();

						// The exception element is checked in the same way as the log: empty means
						// none was recorded.
						if (xmlReader.IsEmptyElement)
                        {
                            exception = null;
                        }
						else
						{
                            // Steps inside the element so the helper reads the base64 text
                            // content.
                            xmlReader.ReadStartElement();

                            object obj = XmlSerializationHelper.ReadSerializedObjectAsBase64(xmlReader); 

                            // A deserialized object that is not an Exception leaves the exception
                            // null.
                            exception = obj as Exception;
                            
						}
						xmlReader.Read();
						return;
					}
				}
			}
		}
		#endregion Serialize, deserialize arguments and log

		#region Generate report methods

		/// <summary>
		/// Does the generate report operations.
		/// </summary>
		/// <param name="targetObject">the target object.</param>
		private IAdmListItems GenerateReport(IAdmTop targetObject)
		{
			// The second argument to CheckTargetObject is passed as true.
			this.CheckTargetObject(targetObject, true);

			IAdmReport report = targetObject as IAdmReport;
			// A target that is not a report fails with InvalidCastException, whose message names
			// the IAdmReport type.
			if (!(targetObject is IAdmReport))
			{
				throw new InvalidCastException
					(string.Format(
					CultureInfo.CurrentCulture, 
					Resources.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, 
					typeof(IAdmReport)));
			}

			// The items are returned right away; the finish work queued below waits for them to
			// complete or abort.
			IAdmListItems itemEnum = report.Generate(this.args);
			// Finish work is queued on the thread pool, so the caller receives the items without
			// waiting for the finish operation.
			if (this.stage == ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_START)
			{
				//это реальное исполнение. надо по окончанию переисполнить.
				AdmObjectPipelined reportPipelined = AdsiHelper.GetPipelined(targetObject, true) as AdmObjectPipelined;
				// Without a pipelined report object, no finish operation is queued.
				if (reportPipelined != null)
				{
					ExecuteFinishActionParams p = new ExecuteFinishActionParams(reportPipelined, this.args, itemEnum);
					System.Threading.ThreadPool.QueueUserWorkItem(ExecuteFinishAction, p);
				}
			}

			return itemEnum;
		}

		/// <summary>
		/// Copy execution log from action log to client context log
		/// </summary>
		private void CopyExecutionLog()
		{
			// A null log replays nothing, and null entries are skipped.
			if (this.log != null)
			{
				foreach (IAdmExecutionLogEntry logEntry in this.log)
				{
					if (logEntry != null)
					{
						ExecutionEventOccurEventArgs e = new ExecutionEventOccurEventArgs(logEntry);
						this.OnExecutionEventOccur(e);
					}
				}
			}
		}

		/// <summary>
		/// Gets called asynchronously.
		/// </summary>
		private static void ExecuteFinishAction(object paramsObj)
		{
			// A null state object is ignored.
			if (paramsObj == null)
			{
				return;
			}
			// An exception escaping a thread-pool callback would end the process, so every failure
			// here is logged instead.
			try
			{
				GenerateReportAction.ExecuteFinishActionParams ps = (GenerateReportAction.ExecuteFinishActionParams)paramsObj;
				ExecuteFinishAction(ps.Report, ps.ReportArguments, ps.ItemEnum);
			}
			catch (Exception e)
			{
				Logger.Log(LogMessagesService.ErrorGenerateReportByScheduledTask, new LogMessageOptions { Exception = e });
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread; it blocks until the items finish or time out, then
		/// executes the finish operation.
		/// </summary>
		private static void ExecuteFinishAction(AdmObjectPipelined reportPipelined, IAdmReportArguments reportArguments, IAdmListItems itemEnum)
		{
			if (reportPipelined == null)
			{
				throw new ArgumentNullException("reportPipelined");
			}
			if (itemEnum == null)
			{
				throw new ArgumentNullException("itemEnum");
			}

			// The configuration value must be a TimeSpan, or this cast throws and the failure is
			// logged by the caller.
			var timeout = (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("Reports.GenerationTimeout");
			// Fractions of a second are truncated: a 90.5 s timeout gives 90 polls, and a timeout
			// under one second gives 0, aborting on the first check if generation is unfinished.
			int timeoutSeconds = (int)(timeout.TotalMilliseconds / 1000);
			
			int secondsLeft = 0;
			// Polls once per second; secondsLeft counts seconds already waited, not seconds
			// remaining.
			while (!itemEnum.Completed && !itemEnum.Aborted)
			{
				if (secondsLeft >= timeoutSeconds)
				{
					// On timeout, generation is aborted and a TimeoutException is recorded on the
					// item list before leaving the loop.
					itemEnum.Abort();

					((AdmListItems)itemEnum).Exception = new TimeoutException();
					
					break;
				}

				System.Threading.Thread.Sleep(1000);
				secondsLeft++;
			}

			// This is null when generation succeeded or when the recorded value is not an
			// Exception.
			var ex = itemEnum.GenerationException as Exception;

			// create execute command
			var operation = GenerateReportOperation.CreateFinishGenerationOperation(reportPipelined, itemEnum.GenerationLog, ex, reportArguments);

			// execute command
			operation.Execute(false);
		}

		/// <summary>
		/// Returns the report recipient only when it differs from the connected user; any missing
		/// context, argument, recipient or SID yields null.
		/// </summary>
		private IAdmObject GetRecipient()
		{
			if (this.ClientContext == null)
			{
				return null;
			}
			IAdmReportArguments ars = this.Arguments;
			if (ars == null)
			{
				return null;
			}
			if (ars.Recipient == null)
			{
				return null;
			}

			// The recipient's objectSid is read as raw bytes; a recipient without one is treated
			// as absent.
			byte[] objectSidFromReport =  AdsiHelper.GetAttributeValue<byte[]>((IAdmObject)ars.Recipient, "objectSid", null, false);
            if (objectSidFromReport == null)
			{
                return null;
            }

            Sid curUserSid = this.ClientContext.AccessToken.UserSid;
            if (curUserSid == null)
			{
				return null;
			}
            // The connected user's SID is converted to its binary form so both SIDs can be
            // compared byte by byte.
            byte[] curUserSidBytes = new byte[curUserSid.BinaryLength];
            curUserSid.GetBinaryForm(curUserSidBytes, 0);
 
            // Equal SIDs mean the user receives the report themselves, so no separate recipient is
            // shown.
            if (ByteArrayComparer.Default.Compare(curUserSidBytes, objectSidFromReport) == 0)
			{
                // current connected user and report recepient are the same user
                return null;
			}

			return (IAdmObject)ars.Recipient;
		}

		#endregion //Generate report methods
	}
	#endregion GenerateReportAction
}
