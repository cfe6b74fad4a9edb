/*
 * Represents a pipeline action that lets a command continue only once a linked approval request
 * has been approved. When executed, it loads the request's approval state and returns normally
 * only for the approved state. Denied and canceled requests become abort exceptions, and a pending
 * request raises an InvalidOperationException. HandleExecutionException then turns those
 * exceptions into a failed command state and a log entry. The request object and its GUID share
 * state: the object is bound lazily from the GUID, and setting either one clears the other. The
 * description and type-name fields are filled by UpdateDescriptionOfOperationToApprove, are
 * written and read as XML, and feed the display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

using Strings = Daldalio.Adaxes.Resources.Strings;
using ActionNameTemplates = Daldalio.Adaxes.Resources.ActionNameTemplates;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using System.Globalization;
using System.IO;
using System.Xml.XPath;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils.Json;
using System.Management.Automation.Language;
using System.Security.Principal;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Represents an action that performs a request for approval of some operation.
	/// </summary>
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class RequestApprovalAction : ApprovalRequestInfoAction,
		IAdmRequestApprovalAction3
	{
		/// <summary>
		/// Cached bound request; when it is set directly, requestGuid is cleared, so whichever of
		/// the two was assigned last is authoritative.
		/// </summary>
		private IAdmApprovalRequest approvalRequest = null;
		/// <summary>
		/// Nonzero only while the request is known by GUID alone; the ApprovalRequest getter binds
		/// from it on first use.
		/// </summary>
		private Guid requestGuid = Guid.Empty;
		private string descriptionOfOperationToApprove = null;
		private string descriptionOfOperationToApproveXml = null;
		/// <summary>
		/// Held as a Guid but exposed as a byte array through ApprovalCommandID.
		/// </summary>
		private Guid approvalCommandID = Guid.Empty;
		/// <summary>
		/// Null means no type names, as opposed to an empty list; WriteXml writes no elements for
		/// null, and the getter reports null as an empty array.
		/// </summary>
		private IList<string> typeNamesOfOperationToApprove = null;

		/// <summary>
		/// Returned by CurrentVersion for the serialization base class.
		/// </summary>
		const string currentVersion = "1.0";

		#region constants

		/// <summary>
		/// Combined with the core namespace into the qualified name that both GetSchema and
		/// XsdTypeQualifiedName return.
		/// </summary>
		const string xsdType = "RequestApprovalAction";
		static readonly XmlQualifiedName xsdTypeQualifiedName =
			new XmlQualifiedName(xsdType, Utils.XmlSerializationHelper.AdaxesNamespace);

		/// <summary>
		/// Имя атрибута, содержащего GUID объекта ApprovalRequest.
		/// </summary>
		private const string attrApprovalRequestGuid = "approvalRequestGuid";
		/// <summary>
		/// Имя атрибута, содержащего GUID объекта ApprovalRequestCommand.
		/// </summary>
		private const string attrApprovalCommandID = "approvalCommandID";

		/// <summary>
		/// Имя элемента, содержащего краткое описание операции, требующей подтверждения.
		/// </summary>
		private const string tagDescriptionOfOperationToApprove = "operationDescription";
		/// <summary>
		/// Имя элемента, содержащего подробное описание операции, требующей подтверждения.
		/// </summary>
		private const string tagDescriptionOfOperationToApproveXml = "operationDescriptionXml";
		/// <summary>
		/// Имя элемента, содержащего перечень имен типов объектов, к которым применяется операция, требующей подтверждения.
		/// </summary>
		private const string tagTypeNameOperationToApproveXml = "operationTypeName";

		#endregion

		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RequestApprovalAction"/> class.
		/// </summary>
		public RequestApprovalAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RequestApprovalAction"/> class.
		/// </summary>
		public RequestApprovalAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		#endregion

		#region serializable properties

		/// <summary>
		/// Запрос, по которому действие выполняет утверждение (IAdmRequestApprovalAction::ApprovalRequest).
		/// </summary>
		public IAdmApprovalRequest ApprovalRequest
		{
			get
			{
				// Binding happens only when there is no cached object and a nonzero GUID; after
				// that the object is reused, and the GUID field keeps its value.
				if (approvalRequest == null && this.requestGuid != Guid.Empty)
				{
					// Builds the path from the backend server and the stored GUID, binding with
					// this action's client context and pipelined flag.
					approvalRequest = (IAdmApprovalRequest)AdmObjectBinder.BindToObject(
						new AdsPath(
							"Adaxes",
							BackendInfo.Instance.Server,
							this.requestGuid),
						this.ClientContext,
						Pipelined);
				}

				// The cached object is always handed out through the wrapper that matches this
				// action's pipelined mode.
				return AdsiHelper.GetPipelined(approvalRequest, Pipelined);
			}
			set
			{
				approvalRequest = AdsiHelper.GetPipelined(value, Pipelined);
				// Clearing the GUID makes the object the only source, so ApprovalRequestGuid then
				// reads the GUID back from the object.
				requestGuid = Guid.Empty;
			}
		}

		/// <summary>
		/// Имя или GUID объекта ApprovalRequest
		/// </summary>
		[DirectorySerializableMember("adm-ApprovalRequestGuid")]
		public Guid ApprovalRequestGuid
		{
			get
			{
				// A stored GUID wins without binding; otherwise the GUID is taken from the request
				// object, which may trigger the lazy bind.
				if (this.requestGuid != Guid.Empty)
				{
					return requestGuid;
				}
				else
				{
					if (this.ApprovalRequest == null)
						return Guid.Empty;

					// A non-pipelined view is used to read ObjectInfo.ObjectGuid from the bound
					// object.
					return ((IAdmObject)AdsiHelper.GetPipelined(this.ApprovalRequest, false)).ObjectInfo.ObjectGuid;
				}
			}
			set
			{
				// Order matters: assigning null to ApprovalRequest also resets requestGuid, so the
				// GUID must be stored afterwards or it would be lost.
				this.ApprovalRequest = null;
				this.requestGuid = value;
			}
		}


		/// <summary>
		/// Краткое описание операции, требующей подтверждения (IAdmRequestApprovalAction::DescriptionOfOperationToApprove).
		/// </summary>
		[DirectorySerializableMember("adm-DescriptionOfOperationToApprove")]
		public string DescriptionOfOperationToApprove
		{
			get { return descriptionOfOperationToApprove; }
			set { descriptionOfOperationToApprove = value; }
		}

		/// <summary>
		/// Подробное описание операции, требующей подтверждения (IAdmRequestApprovalAction::DescriptionOfOperationToApproveXml).
		/// </summary>
		[DirectorySerializableMember("adm-DescriptionOfOperationToApproveXml")]
		public string DescriptionOfOperationToApproveXml
		{
			get { return descriptionOfOperationToApproveXml; }
			set { descriptionOfOperationToApproveXml = value; }
		}

		#endregion

		#region IAction

		#region IAdmAction

		/// <summary>
		/// Метод, определяющий, является ли действие операцией определенного вида.
		/// </summary>
		/// <param name="targetObjectArg">Целевой объект операции.</param>
		/// <param name="typeArg">Тип операции.</param>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// The base class is checked first; otherwise only the literal "approval request"
			// matches, ignoring case, which is the same string BuildOperationTypes adds.
			if (base.IsOperationOfType(targetObjectArg, typeArg))
			{
				return true;
			}

			if (0 == String.Compare("approval request", typeArg, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			return false;
		}
		#endregion

		#region IDirectorySerializable

		/// <summary>
		/// Идентификатор ожидаемой ответной команды (IAdmRequestApprovalAction::ApprovalCommandID).
		/// </summary>
		[DirectorySerializableMember("adm-ApprovalCommandID")]
		public byte[] ApprovalCommandID
		{
			get
			{
				// An empty ID yields sixteen zero bytes, so this getter never returns null.
				return this.approvalCommandID.ToByteArray();
			}
			set
			{
				// Null resets the ID to Guid.Empty; any other array goes to the Guid constructor,
				// which throws unless the array has exactly 16 bytes.
				if (null == value)
				{
					this.approvalCommandID = Guid.Empty;
				}
				else
				{
					this.approvalCommandID = new Guid(value);
				}
			}
		}

		/// <summary>
		/// Имена типов объектов, к которым относится операция, требующая подтверждения
		/// (IAdmRequestApprovalAction::TypeNamesOfOperationToApprove).
		/// </summary>
		[DirectorySerializableMember("adm-TypeNamesOfOperationToApprove")]
		public string[] TypeNamesOfOperationToApprove
		{
			get {
				// Returns a fresh array, so changing it does not touch the stored list; a null
				// list yields an empty array.
				return typeNamesOfOperationToApprove switch {
					var a when a != null => a.ToArray(),
					_ => Array.Empty<string>() };
			}
			// Null stays null; any other array is copied into a new list.
			set { typeNamesOfOperationToApprove = value?.ToList(); }
		}
		#endregion
		#endregion

		#region IAdmRequestApprovalAction3
		public void PingIAdmRequestApprovalAction3()
		{
		}
		#endregion

		#region IXmlSerializable

		/// <summary>
		/// This method is reserved and should not be used.
		/// </summary>
		/// <param name="writer"></param>
		public override void WriteXml(XmlWriter writer)
		{
			// Attributes have to be written before base.WriteXml, because an XmlWriter cannot add
			// attributes once element content has started.
			if (null == writer)
			{
				throw new ArgumentNullException("writer");
			}

			// Reads through the property, so a GUID is written even when only the request object
			// was assigned; that read may bind the object.
			XmlSerializationHelper.WriteGuidAttribute(writer, attrApprovalRequestGuid, null, this.ApprovalRequestGuid);

			// Converts the byte-array form back to a Guid for the attribute writer.
			var approvalCommandID = new Guid(this.ApprovalCommandID);
			XmlSerializationHelper.WriteGuidAttribute(writer, attrApprovalCommandID, null, approvalCommandID);

			base.WriteXml(writer);
			
			writer.WriteElementString(tagDescriptionOfOperationToApprove, Utils.XmlSerializationHelper.AdaxesNamespace, this.DescriptionOfOperationToApprove);
			writer.WriteElementString(tagDescriptionOfOperationToApproveXml, Utils.XmlSerializationHelper.AdaxesNamespace, this.DescriptionOfOperationToApproveXml);
			// Each type name becomes its own repeated element; ReadXmlSubElement appends them back
			// in document order.
			if (typeNamesOfOperationToApprove != null)
			{
				foreach(string item in typeNamesOfOperationToApprove)
				{
					writer.WriteElementString(tagTypeNameOperationToApproveXml, Utils.XmlSerializationHelper.AdaxesNamespace, item);
				}
			}

		}


		/// <summary>
		/// Returns the name of the structure, which describes the serialized data.
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			// Loads the core schema into the supplied set before returning the type name that the
			// schema defines.
			if (null == schemas)
			{
				throw new ArgumentNullException("schemas");
			}

			// Make sure that the LorverioEngine schema is successfully loaded.
			schemas.Add(Utils.XmlSerializationHelper.AdaxesCoreSchema);

			return xsdTypeQualifiedName;
		}

		#region readxml internals
		/// <summary>
		/// Prepares the temporary state object that will be passed to the serialization methods.
		/// </summary>
		/// <param name="state"></param>
		protected override void ReadXmlPrepare(out object state)
		{
			// Resets state before reading so that values from earlier use of the instance do not
			// survive. A missing description element therefore reads back as an empty string, and
			// missing type names leave the list null.
			base.ReadXmlPrepare(out state);
			this.TypeNamesOfOperationToApprove = null;
			this.DescriptionOfOperationToApprove = string.Empty;
			this.DescriptionOfOperationToApproveXml = string.Empty;
		}

		/// <summary>
		/// Reads the required element attributes.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="state"></param>
		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			// The base class reads its attributes first; the two GUID reads differ only in their
			// final argument.
			base.ReadXmlAttributes(reader, state);

			// Assigning through the property drops any cached request object, so the object is
			// bound again from the new GUID.
			this.ApprovalRequestGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrApprovalRequestGuid, null, true);
			var approvalCommandID = XmlSerializationHelper.ReadGuidAttribute(reader, attrApprovalCommandID, null, false);
			// Stored through the byte-array property, whose setter rebuilds the same Guid.
			this.ApprovalCommandID = approvalCommandID.ToByteArray();
		}

		/// <summary>
		/// Reads the required element contents.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="state"></param>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			// The base class gets the first chance to consume the element; true tells the caller
			// the element was handled.
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}

			if (reader.IsStartElement(tagDescriptionOfOperationToApprove, Utils.XmlSerializationHelper.AdaxesNamespace))
			{
				// An empty element keeps the empty-string default set in ReadXmlPrepare.
				if (false == reader.IsEmptyElement)
				{
					this.DescriptionOfOperationToApprove = reader.ReadString();
				}
				return true;
			}


			if (reader.IsStartElement(tagDescriptionOfOperationToApproveXml, Utils.XmlSerializationHelper.AdaxesNamespace))
			{
				if (false == reader.IsEmptyElement)
				{
					this.DescriptionOfOperationToApproveXml = reader.ReadString();
				}
				return true;
			}

			if (reader.IsStartElement(tagTypeNameOperationToApproveXml, Utils.XmlSerializationHelper.AdaxesNamespace))
			{
				// Every occurrence is appended, an empty element included, and the list is created
				// on the first one.
				string strVal = reader.ReadString();
				if (typeNamesOfOperationToApprove == null)
				{
					typeNamesOfOperationToApprove = new List<string>();
				}
				typeNamesOfOperationToApprove.Add(strVal);
				return true;
			}

			// False tells the caller that this element was not recognized here.
			return false;
		}

		#endregion

		#endregion

		#region

		/// <summary>
		/// Добавляет типы операций, к которым применимо данное действие, в предоставленный список типов.
		/// </summary>
		/// <param name="targetObject">Целевой объект операции.</param>
		/// <param name="operationTypes">Список, в который необходимо поместить типы операций, к которым применимо данное действие.</param>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException("operationTypes");
			}

			// Base operation types come first, then the type that IsOperationOfType also accepts.
			base.BuildOperationTypes(targetObject, operationTypes);
			operationTypes.Add("approval request");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			// Uses the non-pipelined view of the request; without a request the action cannot
			// decide anything and throws.
			IAdmApprovalRequest approvalRequest = AdsiHelper.GetPipelined(this.ApprovalRequest, false);

			if (approvalRequest == null)
			{
				throw new InvalidOperationException(Strings.ErrorCantExecuteApprovalRequestActionRequestNotSpecified);
			}

			// Узнаем состояние запроса на утверждение.
			approvalRequest.GetInfoEx(new object[] { "adm-ApprovalState" }, 0);
			// GetInfoEx loads the state attribute before Get reads it. The value is checked
			// against the enum before the cast, so an unknown number throws there rather than
			// reaching the final throw.
			int approvalState = (int)approvalRequest.Get("adm-ApprovalState");
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_APPROVALSTATE_ENUM), approvalState);
			ADM_APPROVALSTATE_ENUM estimatedApprovalState = (ADM_APPROVALSTATE_ENUM)approvalState;

			/*
			 * Запрос ещё ожидает утверждения.
			 */
			if (ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING == estimatedApprovalState)
			{
				// A pending request must never let the command run, so it fails instead of
				// waiting.
				throw new InvalidOperationException(Strings.ErrorApprovalRequestIsPendingWhenExecutingAction);
			}

			/*
			 * Получен отказ.
			 */
			if (estimatedApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED
			 || estimatedApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED)
			{
				// Denied and canceled requests share the reason lookup and differ only in fallback
				// text and error code.
				string denialOrCancelingReason;
				try
				{
					denialOrCancelingReason = approvalRequest.DenialOrCancelingReason;
				}
				catch (COMException exc)
				{
					// Если отказа нет, выставляем null.
					if (exc.ErrorCode == unchecked((int)0x8000500D))
					{
						// Only this one COM error code is treated as no reason given; every other
						// COM error is rethrown.
						denialOrCancelingReason = null;
					}
					else
					{
						throw;
					}
				}

				if (estimatedApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED)
				{
					// A non-empty reason replaces the default denial message; the error code
					// travels with the abort exception into the execution log.
					throw new AbortCommandProcessingException(
							!string.IsNullOrEmpty(denialOrCancelingReason)
								? denialOrCancelingReason
								: Strings.ErrorApprovalRequestDenied,
							unchecked((int)0x80070005));
				}
				if (estimatedApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED)
				{
					throw new AbortCommandProcessingException(
						!string.IsNullOrEmpty(denialOrCancelingReason)
							? denialOrCancelingReason
							: Strings.ErrorApprovalRequestCanceled,
						unchecked((int)0x80004004));
				}
			}

			/*
			 * Перезапускаем команду - в момент запуска команды, запрос уже утвержден.
			 */
			if (estimatedApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED)
			{
				// Approved is the only state that returns normally, which lets the command
				// continue.
				return null;
			}

			// Reached by any enum value not handled above.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Abort exceptions from ExecuteAction are logged here with their own message; every other
		/// exception goes to the base handler.
		/// </summary>
		protected override object HandleExecutionException(Exception exception, ICommand command)
		{
			ExceptionHelper.ThrowIfNull(exception, "exception");
			ExceptionHelper.ThrowIfNull(command, "command");

			AbortCommandProcessingException abortCommandExc =
				exception as AbortCommandProcessingException;

			if (abortCommandExc == null)
			{
				var returnObject = base.HandleExecutionException(exception, command);

				// Set after the base call so the command ends in this state whatever state the
				// base handler set.
				command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
				return returnObject;
			}

			command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;

			// The HRESULT carried by the abort exception, such as the one chosen for a denial,
			// becomes the log entry's error code.
			int errorCode = ExceptionHelper.ExtractHResult(exception);
			command.ExecutionLog.Add(new AdmExecutionLogEntry(errorCode, MessageType.Error, exception.Message, Strings.PipelineProcessorName));
			return null;
		}

		/// <summary>
		/// Chooses the description that matches the requested format and falls back to a generic
		/// template when it is empty.
		/// </summary>
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");
			string packedDescription;
			if (context.IsXmlFormat)
			{
				// An empty XML description skips parsing entirely; otherwise only the inner markup
				// of the message element is shown.
				packedDescription = string.IsNullOrEmpty(this.DescriptionOfOperationToApproveXml) ? null : GetTagMessageContentsFromXmlDocument(this.DescriptionOfOperationToApproveXml);
			}
			else
			{
				packedDescription = this.DescriptionOfOperationToApprove;
			}

			if (!string.IsNullOrEmpty(packedDescription))
			{
				context.ResultBuilder.SetPrimaryItem(
					string.Format(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.RequestApprovalPresentSpecificCapitalized,
						packedDescription),
					null);
			}
			else
			{
				context.ResultBuilder.SetPrimaryItem(
					string.Format(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.RequestApprovalInfoPresentCapitalized),
					null);
			}
		}
		#endregion

		#region

		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}
		#endregion

		#region internals

		/// <summary>
		/// Fills the descriptions from the command awaiting approval. A custom description wins;
		/// otherwise the action's operation name is used; with no action, a not-available text is
		/// used.
		/// </summary>
		internal static void UpdateDescriptionOfOperationToApprove(IAdmRequestApprovalAction3 action, ICommand commandToApprove)
		{
			ExceptionHelper.ThrowIfNull(action, "action");
			ExceptionHelper.ThrowIfNull(commandToApprove, "commandToApprove");

			string customDescription = commandToApprove.Action != null
				? ((IAdmAction2)commandToApprove.Action).CustomDescription
				: string.Empty;

			if (!string.IsNullOrEmpty(customDescription))
			{
				action.DescriptionOfOperationToApprove = customDescription;

				// The custom text is encoded before being embedded in the message document, while
				// the plain description keeps it unchanged.
				var xmlEncoder = new XmlEncoder();
				string safeDescription = xmlEncoder.XmlElementTextEncode(customDescription);
				action.DescriptionOfOperationToApproveXml = FormattedMessageXml.BuildDocument(safeDescription);
			}
			else if (commandToApprove.Action != null)
			{
				action.DescriptionOfOperationToApprove = commandToApprove.Action.GetOperationName(commandToApprove.TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
				action.DescriptionOfOperationToApproveXml = commandToApprove.Action.GetOperationNameXml(commandToApprove.TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
			}
			else
			{
				action.DescriptionOfOperationToApprove = Daldalio.Adaxes.Resources.Strings.NotAvailable;
				action.DescriptionOfOperationToApproveXml = FormattedMessageXml.BuildDocument(Daldalio.Adaxes.Resources.Strings.NotAvailable);
			}

			// Cleared first so type names from an earlier command do not remain when the target or
			// the action is missing.
			action.TypeNamesOfOperationToApprove = null;
			if (commandToApprove.TargetObject != null && commandToApprove.Action != null)
			{
				// The cast expects GetOperationTypes to return a string array.
				action.TypeNamesOfOperationToApprove = (string[])commandToApprove.Action.GetOperationTypes(commandToApprove.TargetObject);
			}
		}

		/// <summary>
		/// Returns the inner markup of the first message element in the core namespace, or null
		/// when there is none.
		/// </summary>
		private static string GetTagMessageContentsFromXmlDocument(string xmlDocument)
		{
			if (xmlDocument == null)
			{
				throw new ArgumentNullException("xmlDocument");
			}

			string messageContents = null;

			XmlReaderSettings xmlSettings = new XmlReaderSettings();
			// DTD processing is prohibited both here and in the second reader below.
			xmlSettings.DtdProcessing = DtdProcessing.Prohibit;

			using (StringReader reader = new StringReader(xmlDocument))
			{
				using (XmlReader xmlReader = XmlReader.Create(reader, xmlSettings))
				{
					XPathDocument doc = new XPathDocument(xmlReader);
					XPathNavigator nav = doc.CreateNavigator();
					if (nav.MoveToFollowing("message", Utils.XmlSerializationHelper.AdaxesNamespace))
					{
						// The found element's outer XML is parsed again on its own, so that
						// ReadInnerXml returns its children as markup.
						using (StringReader reader2 = new StringReader(nav.OuterXml))
						{
							XmlTextReader xmlTest = new XmlTextReader(reader2);
							xmlTest.DtdProcessing = DtdProcessing.Prohibit;
							using (xmlTest)
							{
								// Namespace processing is turned off for this fragment reader
								// before it moves to content.
								xmlTest.Namespaces = false;
								xmlTest.MoveToContent();
								messageContents = xmlTest.ReadInnerXml();
							}
						}
					}
				}
			}

			return messageContents;
		}
		#endregion

	}
}
