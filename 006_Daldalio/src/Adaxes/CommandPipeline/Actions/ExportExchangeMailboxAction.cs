#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

#endregion

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Action to export Exchange mailbox data to PST file.
	/// </summary>
	[ComVisible (true)]
	[DirectorySerializable]
	[XmlSchemaProvider ("GetSchema")]
	public class ExportExchangeMailboxAction : ActionBase, IAdmExportExchangeMailboxAction
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ExportExchangeMailboxAction"/> class.
		/// </summary>
		/// <remarks>
		/// Default constructor.
		/// </remarks>
		public ExportExchangeMailboxAction ()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExportExchangeMailboxAction"/> class
		/// opening directory connection asynchronously within the specified client context.
		/// </summary>
		/// <param name="clientContext">Client context containing directory connection and operation settings.</param>
		/// <param name="pipelined">If <see langword="true"/> the action can be executed within a command pipeline, otherwise the action can only be executed within another action context.</param>
		public ExportExchangeMailboxAction (ClientContext clientContext, bool pipelined)
			: base (clientContext, pipelined)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value specifying one of the possible export modes.
		/// </summary>
		/// <remarks>
		/// The property must be either adm-ExportExchangeMailboxActionModeExport,
		/// adm-ExportExchangeMailboxActionModeCreateRequest,
		/// adm-ExportExchangeMailboxActionModeGetRequestInfo,
		/// adm-ExportExchangeMailboxActionModeCancelRequest or
		/// adm-ExportExchangeMailboxActionModeDeleteRequest.
		/// </remarks>
		[DirectorySerializableMember ("adm-ExportExchangeMailboxActionMode")]
		public ADM_EXPORTMAILBOXACTION_MODE_ENUM Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		/// <summary>
		/// Gets or sets the full path to the file where the data will be exported to.
		/// </summary>
		/// <remarks>
		/// This value is ignored if the action executes in adm-ExportExchangeMailboxActionModeGetRequestInfo,
		/// adm-ExportExchangeMailboxActionModeCancelRequest or adm-ExportExchangeMailboxActionModeDeleteRequest
		/// execution modes (<see cref="Mode"/> property).
		/// </remarks>
		[DirectorySerializableMember ("adm-ExportExchangeMailboxFilePath")]
		public string FilePath
		{
			get
			{
				return filePath;
			}
			set
			{
				filePath = value;
			}
		}

		/// <summary>
		/// Gets or sets the limit on the number of bad items.
		/// </summary>
		/// <remarks>
		/// This value is ignored if the action executes in adm-ExportExchangeMailboxActionModeGetRequestInfo,
		/// adm-ExportExchangeMailboxActionModeCancelRequest or adm-ExportExchangeMailboxActionModeDeleteRequest
		/// execution modes (<see cref="Mode"/> property).
		/// </remarks>
		[DirectorySerializableMember ("adm-BadItemLimit")]
		public int BadItemLimit
		{
			get
			{
				return badItemLimit;
			}
			set
			{
				badItemLimit = value;
			}
		}

		/// <summary>
		/// Gets or sets the limit on the number of items that are larger than the maximum message size.
		/// </summary>
		/// <remarks>
		/// This value is ignored if the action executes in adm-ExportExchangeMailboxActionModeGetRequestInfo,
		/// adm-ExportExchangeMailboxActionModeCancelRequest or adm-ExportExchangeMailboxActionModeDeleteRequest
		/// execution modes (<see cref="Mode"/> property).
		/// </remarks>
		[DirectorySerializableMember ("adm-LargeItemLimit")]
		public int LargeItemLimit
		{
			get
			{
				return largeItemLimit;
			}
			set
			{
				largeItemLimit = value;
			}
		}
		#endregion

		#region ActionBase Implementation

		/// <summary>
		/// Prepares the specified action for storing its persistent data to the directory and replaces
		/// all references to the object's extended properties with the property values.
		/// </summary>
		/// <param name="targetObject">Object the action is executed on.</param>
		/// <param name="customRetriever">Custom property retriever (can be <see langword="null"/>).</param>
		/// <param name="warnings">List to add the warnings to.</param>
		protected override void ResolveContainedValueReferences (IAdmTop targetObject,
			IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException ("targetObject");
			}
			if (warnings == null)
			{
				throw new ArgumentNullException ("warnings");
			}

			// Base references are resolved first; only the file path is resolved here, and only
			// when it is set.
			base.ResolveContainedValueReferences (targetObject, customRetriever, warnings);

			if (!string.IsNullOrEmpty (filePath))
			{
				ValueReferencesHelper helper = new ValueReferencesHelper (AdsiStrings.ErrorInvalidReferenceInExportFileTemplate,
					AdsiStrings.ErrorInvalidReferencesInExportFileTemplate,
					AdsiStrings.ErrorEmptyExportFileAfterResolvingReferencesTemplate);

				// The resolved path replaces the template in place, so this runs once per stored
				// action; later runs see the concrete path.
				filePath = helper.ResolveValueReference (filePath, targetObject, customRetriever);

				// Warnings from the helper are only collected, not thrown, so an unresolved
				// reference does not stop the action from being stored.
				if (helper.Warnings.Length > 0)
				{
					warnings.AddRange (helper.Warnings);
				}
			}
		}
		#endregion

		#region ActionBaseXml implemetation

		/// <summary>
		/// Gets a <see cref="XmlQualifiedName"/> instance which is intended to be used
		/// for the xsi:type element attribute value in an XML element describing the instance.
		/// </summary>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get
			{
				return new XmlQualifiedName (xsdTypeName, "http://daldalio.com/adaxes");
			}
		}
		/// <summary>
		/// Gets the version of the XML format of this class that is generated
		/// by the <see cref="WriteXml"/> method.
		/// </summary>
		/// <value>A string specifying the version of XML format generated by the method; null if
		/// the class has not changed it's XML format since the feature was introduced.</value>
		/// <remarks>
		/// This property overrides the base class implementation and must be overridden in
		/// derived objects that have updated their XML format since the version they were
		/// previously part of.
		/// </remarks>
		protected override string CurrentVersion
		{
			get
			{
				return currentVersion;
			}
		}

		/// <summary>
		/// Writes the XML element of this object.
		/// </summary>
		/// <param name="writer">XmlWriter to write to.</param>
		/// <exception cref="ArgumentNullException"><paramref name="writer"/> is <see langword="null"/> </exception>
		/// <remarks>
		/// The object's base XML element is already created specifying the namespace and
		/// the element name and we need just write the attributes and child elements.
		/// </remarks>
		public override void WriteXml (XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException ("writer");
			}

			// Mode is always written, because ReadXmlAttributes treats it as required.
			XmlSerializationHelper.WriteIntAttribute (writer, attrModeXml, null, (int) mode);
			if (!string.IsNullOrEmpty (filePath))
				writer.WriteAttributeString (attrFilePathXml, null, filePath);

			// Zero limits are omitted, and reading an absent attribute as optional is expected to
			// give zero again, so a zero limit and a missing one look the same.
			if (badItemLimit != default(int))
				XmlSerializationHelper.WriteIntAttribute (writer, attrBadItemLimitXml, null, badItemLimit);

			if (largeItemLimit != default(int))
				XmlSerializationHelper.WriteIntAttribute (writer, attrLargeItemLimitXml, null, largeItemLimit);

			// requestId is written so a stored action can carry the id of a request it created
			// between delayed executions.
			if (!string.IsNullOrEmpty (requestId))
			{
				writer.WriteAttributeString (attrRequestIdXml, null, requestId);
			}

			// Only true is written; a missing attribute reads back as false.
			if (includeReport)
			{
				XmlSerializationHelper.WriteBoolAttribute (writer, attrIncludeReportXml, null, true);
			}

			// Derived attributes are written before the base ones; ReadXmlAttributes reads the
			// base ones first, which XML attribute order does not affect.
			base.WriteXml (writer);
		}

		/// <summary>
		/// Returns the XML schema document to which the <see cref="WriteXml"/> method conforms.
		/// </summary>
		/// <param name="schemas">The XmlSchemaSet to which to add the schema for the version of this class's XML 
		/// format that is being used to write the class's content.</param>
		/// <returns>An <see cref="XmlQualifiedName"/> object that indicates the name of the generated
		/// XSD schema type element.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="schemas"/> argument is null.</exception>
		/// <remarks>
		/// A method specified in the <see cref="XmlSchemaProviderAttribute"/> applied to this class
		/// when it is xml serialized with <see cref="XmlSerializer"/>.
		/// </remarks>
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "schemas", Justification = "This identifier is specified by the .NET framework.")]
		public static XmlQualifiedName GetSchema (XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException ("schemas");
			}

			schemas.Add (XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName (xsdTypeName, "http://daldalio.com/adaxes");
		}
		/// <summary>
		/// Reads the object's <c>xsdTypeName</c> attributes from XML.
		/// </summary>
		/// <param name="reader">XmlReader to read from.</param>
		/// <param name="state"><see cref="ActionBase.ReadXmlChildElements"/> method returns value
		/// should be passed here.</param>
		/// <exception cref="ArgumentHasNoValueException">An argument specifies no value,
		/// which is the case for the required arguments.</exception>
		/// <exception cref="ArgumentHasInvalidValueException">An argument value has by
		/// invalid format.</exception>
		/// <remarks>
		/// It is a responsiblity of a caller to move the reader cursor to the right element
		/// and calling this method does not change the position of the reader being read.
		/// </remarks>
		protected override void ReadXmlAttributes (XmlReader reader, object state)
		{
			base.ReadXmlAttributes (reader, state);

			// Mode is the only required attribute; an out-of-range integer is rejected before the
			// cast so an undefined enum value never reaches the switches.
			int nMode = XmlSerializationHelper.ReadIntAttribute (reader, attrModeXml, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum (typeof (ADM_EXPORTMAILBOXACTION_MODE_ENUM), nMode);
			mode = (ADM_EXPORTMAILBOXACTION_MODE_ENUM) nMode;

			filePath = XmlSerializationHelper.ReadStringAttribute (reader, attrFilePathXml, null, false);
			badItemLimit = XmlSerializationHelper.ReadIntAttribute (reader, attrBadItemLimitXml, null, false);
			largeItemLimit = XmlSerializationHelper.ReadIntAttribute (reader, attrLargeItemLimitXml, null, false);
			requestId = XmlSerializationHelper.ReadStringAttribute (reader, attrRequestIdXml, null, false);
			includeReport = XmlSerializationHelper.ReadBoolAttribute (reader, attrIncludeReportXml, null, false);
		}
		#endregion

		#region IAdmAction Implementation

		/// <summary>
		/// Defines if the action executes operation that has to be logged with the specified type.
		/// </summary>
		/// <param name="targetObjectArg">The reference to the object that the actio executes on. Can be
		/// <see langword="null"/> if it cannot be
		/// determined whether the object can be accessed with the client context</param>
		/// <param name="typeArg">The type being checked.</param>
		/// <returns><see langword="true"/> if the action executes operation of the specified type.</returns>
		public override bool IsOperationOfType (IAdmTop targetObjectArg, string typeArg)
		{
			// The strings here must match those added in BuildOperationTypes, so a type test
			// agrees with what gets logged.
			switch (Mode)
			{
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_EXPORT:
					return StringComparer.OrdinalIgnoreCase.Equals (typeArg, "export mailbox");
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST:
					return StringComparer.OrdinalIgnoreCase.Equals (typeArg, "create mailbox export request");
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS:
					return StringComparer.OrdinalIgnoreCase.Equals (typeArg, "get mailbox export request status");
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST:
					return StringComparer.OrdinalIgnoreCase.Equals (typeArg, "cancel mailbox export request");
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST:
					return StringComparer.OrdinalIgnoreCase.Equals (typeArg, "delete mailbox export request");
			}

			// An undefined mode matches no operation type.
			return false;
		}

		/// <summary>
		/// Returns an array of operation types to be logged for a certain object.
		/// </summary>
		/// <param name="targetObject">The reference to the object that the operation(s) are
		/// referred to. Can be null if it cannot be determined whether the object can be accessed
		/// with the client context.</param>
		/// <param name="operationTypes">A list of types of the operations being performed on the object.</param>
		/// <remarks>
		/// A type must have the form <c>\w+ \w+( \w+)*</c> like "modify user" or "create user account".
		/// </remarks>
		/// <exception cref="ArgumentNullException"><paramref name="operationTypes"/> is null.</exception>
		protected override void BuildOperationTypes (IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException ("operationTypes");
			}

			// Exactly one type is added per known mode; an undefined mode adds none.
			switch (Mode)
			{
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_EXPORT:
					operationTypes.Add ("export mailbox");
					break;
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST:
					operationTypes.Add ("create mailbox export request");
					break;
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS:
					operationTypes.Add ("get mailbox export request status");
					break;
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST:
					operationTypes.Add ("cancel mailbox export request");
					break;
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST:
					operationTypes.Add ("delete mailbox export request");
					break;
			}
		}
		#endregion

		#region ActionBase implementation

		/// <summary>
		/// Executes the action specifics.
		/// </summary>
		/// <param name="targetObject">Object the action is executed on.</param>
		/// <returns>Action result (if any).</returns>
		/// <exception cref="ArgumentNullException"><paramref name="targetObject"/> is <see langword="null"/>.</exception>
		protected override object ExecuteAction (IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			// The target is checked before the cast so a bad target fails with that check's error
			// first.
			CheckTargetObject (targetObject, true);

			// Only objects that implement the mailbox export operations can run this action;
			// anything else raises InvalidCastException.
			var exportMailboxManager = targetObject as IAdmExportExchangeMailboxOps;
			if (exportMailboxManager == null)
			{
				throw new InvalidCastException 
					(
					string.Format
					(
						CultureInfo.CurrentCulture,
						Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
						typeof(IAdmExportExchangeMailboxOps)
					)
					);
			}

			switch (mode)
			{
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_EXPORT:
					// ExportMailbox never returns normally until the export has completed; while
					// waiting it throws a delay exception out of this method.
					ExportMailbox (exportMailboxManager);
					break;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST:
					// Create-request mode returns the server's request id as the action result and
					// does not store it in requestId, unlike export mode.
					string result = exportMailboxManager.CreateMailboxExportRequest (filePath, badItemLimit,
						largeItemLimit);
					return result;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS:
					// Get-info mode returns the request info object as the action result;
					// includeReport only affects this mode.
					IAdmExportExchangeMailboxRequestInfo requestInfo = exportMailboxManager.GetMailboxExportRequestInfo
						(requestId, includeReport);
					return requestInfo;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST:
					exportMailboxManager.CancelMailboxExportRequest(requestId);
					break;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST:
					exportMailboxManager.DeleteMailboxExportRequest(requestId);
					break;

				default:
					// Reached only when mode holds a value outside the enum, for example when it
					// is set through the property without validation.
					throw new InvalidOperationException();
			}
			
			return null;
		}
		#endregion

		#region IActionBaseDisplayDataBuilder Implementation

		/// <summary>
		/// Builds display data.
		/// </summary>
		/// <param name="context">The context to build display data.</param>
		protected override void BuildOperationDisplayData (DisplayData.BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull (context, "context");

			string resultString;
			// The file path is shown only for the modes that use it; request modes show just the
			// target name.
			switch (Mode)
			{
				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_EXPORT:
					resultString = string.Format
					(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.ExportMailboxPresentSpecificCapitalizedTemplate,
						context.GetTargetObjectDisplayName (),
						context.Formatter.EnclosePropertyValue (filePath)
					);
					break;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CREATEREQUEST:
					resultString = string.Format
					(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.CreateExportMailboxRequestPresentSpecificCapitalizedTemplate,
						context.GetTargetObjectDisplayName (),
						context.Formatter.EnclosePropertyValue (filePath)
					);
					break;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_GETSTATUS:
					resultString = string.Format
					(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.GetExportMailboxRequestStatusPresentCapitalizedTemplate,
						context.GetTargetObjectDisplayName ()
					);
					break;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_CANCELREQUEST:
					resultString = string.Format
					(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.CancelExportMailboxRequestPresentCapitalizedTemplate,
						context.GetTargetObjectDisplayName ()
					);
					break;

				case ADM_EXPORTMAILBOXACTION_MODE_ENUM.ADM_EXPORTMAILBOXACTION_MODE_DELETEREQUEST:
					resultString = string.Format
					(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.DeleteExportMailboxRequestPresentCapitalizedTemplate,
						context.GetTargetObjectDisplayName ()
					);
					break;

				default:
					// An undefined mode shows a not-available label instead of throwing, so
					// display never fails on bad stored data.
					context.ResultBuilder.SetPrimaryItem (Strings.NotAvailable, (OperationItemDataDto) null);
					return;
			}

			context.ResultBuilder.SetPrimaryItem (resultString, (OperationItemDataDto) null);
		}
		#endregion

		#region IAdmExportExchangeMailboxAction Members

		/// <summary>
		/// Gets or sets the identifier of export request.
		/// </summary>
		public string RequestId
		{
			get
			{
				return requestId;
			}
			set
			{
				requestId = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to include the report about export errors.
		/// </summary>
		public bool IncludeReport
		{
			get
			{
				return includeReport;
			}
			set
			{
				includeReport = value;
			}
		}

		#endregion

		#region Implementation Helpers

		/// <summary>
		/// Starts by creating the mailbox export request if it doesn't already exist. After that, it waits for its execution
		/// and then retrieve export result from the provided result path.
		/// The time, when the server performs export request execution, depends on the data size being exported and receiving channel productivity.
		/// Therefore waiting can last for rather long time, comparing to export related operations. This is the reason why
		/// mailbox export operation is performed by one or several Execute invocations with idle delays between them.
		/// </summary>
		private void ExportMailbox (IAdmExportExchangeMailboxOps exportMailboxOps)
		{
			// A stored request id means an earlier run already queued an export; its status
			// decides whether to keep waiting, finish or fail instead of queuing a second request.
			if (!string.IsNullOrEmpty (requestId))
			{
				IAdmExportExchangeMailboxRequestInfo requestInfo = exportMailboxOps.GetMailboxExportRequestInfo
					(requestId, false);
				
				ADM_EXPORTMAILBOXSTATUS_ENUM status = requestInfo.Status;

				switch (status)
				{
					// With no status reported, execution falls through to creating a fresh
					// request, which replaces the stored id.
					case ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_NONE:
						break;

					// Throwing the delay exception asks the pipeline to run this action again
					// after WaitExportResultDelay, so each pending poll costs one execution.
					case ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_INPROCESS:

						// continue waiting
						throw new DelayCommandException (AdsiStrings.ErrorMailboxIsBeingExported,
							WaitExportResultDelay);

					// The request is deleted before returning so the server queue does not keep
					// finished requests; requestId is left set.
					case ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_SUCCEEDED:

						//Remove the request from the server queue
						exportMailboxOps.DeleteMailboxExportRequest (requestId);
						return;

					// The request is deleted before the exception is thrown, so a failed export
					// also leaves nothing queued.
					case ADM_EXPORTMAILBOXSTATUS_ENUM.ADM_EXPORTMAILBOXSTATUS_FAILED:

						//Remove the request from the server queue
						exportMailboxOps.DeleteMailboxExportRequest (requestId);

						//There were error(s) while export of mailbox contents was performed on the server
						string exportMailboxFailureMessage = requestInfo.FailureMessage;

						//If the server provided no failure message, use the default error message
						if (string.IsNullOrEmpty (exportMailboxFailureMessage))
							exportMailboxFailureMessage = AdsiStrings.ErrorExportMailbox;

						//Throw an exception with message indicating mailbox export operation failure on the server
						throw new DirectoryComException (exportMailboxFailureMessage, unchecked ((int) 0x80004005));
				}
			}

			// Start export operation on the server and request waiting during the figured out time
			requestId = exportMailboxOps.CreateMailboxExportRequest (filePath, badItemLimit, largeItemLimit);

			// Even a successful enqueue ends in this exception; the export only completes on a
			// later run that sees the COMPLETED status.
			throw new DelayCommandException(AdsiStrings.ExportOperationEnqueuedFollowingOperationsExecutedLater,
				WaitExportResultDelay);
		}
		#endregion

		#region Private Fields

		/// <summary>
		/// Interval of time to wait after export request execution before retrieving data export result.
		/// </summary>
		private static readonly TimeSpan WaitExportResultDelay = TimeSpan.FromMinutes (1);

		/// <summary>
		/// XML type name for serialization.
		/// </summary>
		private const string xsdTypeName = "ExportExchangeMailboxAction";

		/// <summary>
		/// Current version for serialization.
		/// </summary>
		private const string currentVersion = "1.0";

		/// <summary>
		/// Name of <c>mode</c> attribute in XML.
		/// </summary>
		private const string attrModeXml = "mode";

		/// <summary>
		/// Name of <c>filePath</c> attribute in XML.
		/// </summary>
		private const string attrFilePathXml = "filePath";

		/// <summary>
		/// Name of <c>badItemLimit</c> attribute in XML.
		/// </summary>
		private const string attrBadItemLimitXml = "badItemLimit";

		/// <summary>
		/// Name of <c>largeItemLimit</c> attribute in XML.
		/// </summary>
		private const string attrLargeItemLimitXml = "largeItemLimit";

		/// <summary>
		/// Name of <c>requestId</c> attribute in XML.
		/// </summary>
		private const string attrRequestIdXml = "requestId";

		/// <summary>
		/// Name of <c>includeReport</c> attribute in XML.
		/// </summary>
		private const string attrIncludeReportXml = "includeReport";

		/// <summary>
		/// Execution mode.
		/// </summary>
		private ADM_EXPORTMAILBOXACTION_MODE_ENUM mode;

		/// <summary>
		/// Full path to the file where the data will be exported to.
		/// </summary>
		private string filePath;

		/// <summary>
		/// Limit on the number of bad items.
		/// </summary>
		private int badItemLimit;

		/// <summary>
		/// Limit on the number of items that are larger than the maximum message size.
		/// </summary>
		private int largeItemLimit;

		/// <summary>
		/// Identifier of export request.
		/// </summary>
		private string requestId;

		/// <summary>
		/// Indicates whether to include the report about export errors.
		/// </summary>
		private bool includeReport;
		#endregion
	}
}
