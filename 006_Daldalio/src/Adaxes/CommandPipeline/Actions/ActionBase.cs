using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Reflection;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ADS = Daldalio.Adaxes.Adsi;
using Remoting = Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	using Interop = Daldalio.Adaxes.Interop.Adsi;

	/// <summary>
	/// Abstract base class that provides common functionality for
	/// classes that implement user actions.
	/// </summary>
	[ComVisible(true)]
	public abstract class ActionBase: Daldalio.Adaxes.Remoting.AdmMarshalByRefObject, 
		ICommandAction, Interop.IAdmAction, Interop.IAdmAction2, ADS.IActionWithReason,
		ADS.IExecutionEventNotifier, IXmlSerializable, Interop.IDirectorySerializable,
		Interop.IAdmValueReferenceHolder, IValueReferenceHolder, IHolderInfo
	{
		private bool pipelined;
		private ClientContext clientContext;
		private bool ignoreAlreadyDoneErrors;

		private string customDescription = String.Empty;

		private string holderId;
		private OperationReasonInfo operationReason;

		private const string attrHolderId = "holderId";
		private const string attrOperationReason = "operationReason";
		private const string tagClientContext = "clientContext";
		private const string tagCustomDescription = "customDescription";
		private const string adaxesNamespace = "http://acme.example/adaxes";
		private const int commandExecuteFailedEventId = 2100;
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

		#region Protected methods and properties, constructors

		/// <summary>
		/// Initializes a new instance of the ActionBase class.
		/// </summary>
		protected ActionBase()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ActionBase class.
		/// </summary>
		protected ActionBase(ClientContext clientContext, bool pipelined)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;
		}

		/// <summary>
		/// Gets a value indicating whether the action was 
		/// created from pipelined target object.
		/// </summary>
		protected bool Pipelined
		{
			get { return this.pipelined; }
		}

		/// <summary>
		/// Gets the client context.
		/// </summary>
		/// <value>A ClientContext instance.</value>
		protected ClientContext ClientContext
		{
			get { return this.clientContext; }
		}

		/// <summary>
		/// Throws an exception if the passed in IAdmTop parameter 
		/// either does not implement IAdmObject interface 
		/// or object is not bound.
		/// </summary>
		protected void CheckTargetObject(Interop.IAdmTop targetObject, 
			bool mustBeBound)
		{
			// A null target fails the same cast and produces the same InvalidCastException.
			IAdmObject obj = targetObject as IAdmObject;

			if (obj == null)
			{
				throw new System.InvalidCastException(
					String.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
						typeof(IAdmObject)));
			}

			// The bound check applies only when the caller asks for it, so unbound objects pass
			// otherwise.
			if (mustBeBound && (obj.ObjectInfo.Bound == false))
			{
				throw new InvalidOperationException(
					String.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorExecuteActionObjectNotBound));
			}
		}
		#endregion

		#region IAdmAction and IAdmAction2 implementation

		/// <summary>
		/// Gets or sets a boolean value indicating whether errors about
		/// the operation being already performed should be ignored or not.
		/// </summary>
		public bool IgnoreAlreadyDoneErrors
		{
			get { return this.ignoreAlreadyDoneErrors; }
			set { this.ignoreAlreadyDoneErrors = value; }
		}

		/// <summary>
		/// Determines whether the operation on the target object is of the given type.
		/// </summary>
		public abstract bool IsOperationOfType(Interop.IAdmTop targetObjectArg, string typeArg);

		/// <summary>
		/// See IAdmAction.GetOperationTypes.
		/// </summary>
		public object GetOperationTypes(Interop.IAdmTop targetObjectArg)
		{
			if (targetObjectArg == null)
			{
				throw new ArgumentNullException("targetObjectArg");
			}

			// The result is handed out as an array object. It is empty when the subclass adds no
			// types.
			List<String> operationTypes = new List<String>(10);
			BuildOperationTypes(targetObjectArg, operationTypes);

			return operationTypes.ToArray();
		}

		/// <summary>
		/// Returns the name of an operation for a given object class.
		/// </summary>
		/// <param name="objectTypeArg">A class (objectCategory) name
		/// of a schema class. </param>
		/// <param name="format">Format of return results.</param>
		/// <returns>A string containing the operation full name.</returns>
		public virtual string GetOperationNameByType(
			string objectTypeArg,
			Interop.ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			var displayDataOptions = GetDisplayDataOptions(format, false);
			// Only a class name is available here, so ObjectTypeFormat is always added, whatever
			// the format flags say. Item data and related objects are left out to get a
			// single-line name.
			displayDataOptions |=
				BuildDisplayDataOptions.SkipItemData |
				BuildDisplayDataOptions.SkipRelatedObjects |
				BuildDisplayDataOptions.SingleLineFormat |
				BuildDisplayDataOptions.ObjectTypeFormat;

			using (var context = BuildDisplayDataContext.Create(objectTypeArg, displayDataOptions))
			{
				BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				return displayData.ToOperationName(context.Formatter);
			}
		}

		/// <summary>
		/// See IAdmAction.GetOperationName.
		/// </summary>
		public string GetOperationName(Interop.IAdmTop targetObjectArg,
			Interop.ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			var displayDataOptions = GetDisplayDataOptions(format, false);
			displayDataOptions |=
				BuildDisplayDataOptions.SkipItemData |
				BuildDisplayDataOptions.SkipRelatedObjects |
				BuildDisplayDataOptions.SingleLineFormat;

			// The cast throws InvalidCastException when the target does not implement IAdmObject.
			using (var context = BuildDisplayDataContext.Create((ADS.IAdmObject)targetObjectArg, displayDataOptions))
			{
				BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				return displayData.ToOperationName(context.Formatter);
			}
		}

		/// <summary>
		/// See IAdmAction2.GetOperationNameByTypeXml.
		/// </summary>
		public virtual string GetOperationNameByTypeXml(
			string objectTypeArg,
			Interop.ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			// Same options as GetOperationNameByType, but with the Xml flag set, and the result is
			// rendered as XML.
			var displayDataOptions = GetDisplayDataOptions(format, true);
			displayDataOptions |=
				BuildDisplayDataOptions.SkipItemData |
				BuildDisplayDataOptions.SkipRelatedObjects |
				BuildDisplayDataOptions.SingleLineFormat |
				BuildDisplayDataOptions.ObjectTypeFormat;

			using (var context = BuildDisplayDataContext.Create(objectTypeArg, displayDataOptions))
			{
				BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				return displayData.ToOperationNameXml(context.Formatter, false);
			}
		}

		/// <summary>
		/// See IAdmAction2.GetOperationNameXml.
		/// </summary>
		public virtual string GetOperationNameXml(Interop.IAdmTop targetObjectArg,
			Interop.ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			var displayDataOptions = GetDisplayDataOptions(format, true);
			displayDataOptions |=
				BuildDisplayDataOptions.SkipItemData |
				BuildDisplayDataOptions.SkipRelatedObjects |
				BuildDisplayDataOptions.SingleLineFormat;

			using (var context = BuildDisplayDataContext.Create((ADS.IAdmObject)targetObjectArg, displayDataOptions))
			{
				BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				return displayData.ToOperationNameXml(context.Formatter, false);
			}
		}

		/// <summary>
		/// Maps the name-format flags onto display-data options. For example, short-form object
		/// names plus object-type format with xmlFormat true gives Xml | ObjectNamesInShortFormat |
		/// ObjectTypeFormat.
		/// </summary>
		protected static BuildDisplayDataOptions GetDisplayDataOptions(
			Interop.ADM_ACTIONNAMEFORMAT_ENUM format,
			bool xmlFormat)
		{
			var options = BuildDisplayDataOptions.None;
			if (xmlFormat)
			{
				options |= BuildDisplayDataOptions.Xml;
			}

			if ((format & Interop.ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SHORTNAME)
				!= 0x00)
			{
				options |= BuildDisplayDataOptions.ObjectNamesInShortFormat;
			}

			if ((format & Interop.ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_OBJECTTYPE)
				!= 0x00)
			{
				options |= BuildDisplayDataOptions.ObjectTypeFormat;
			}

			return options;
		}

		/// <summary>
		/// Executes the operation on the target object.
		/// </summary>
		public object Execute(Interop.IAdmTop targetObjectArg)
		{
			if (targetObjectArg == null)
			{
				throw new ArgumentNullException("targetObjectArg");
			}

			Adsi.IExecutionEventNotifier ExecutionEventNotifier = targetObjectArg as Adsi.IExecutionEventNotifier;
			if (ExecutionEventNotifier != null)
			{
				// The target's execution events are relayed as this action's events only while
				// ExecuteAction runs. Removing the handler in finally keeps it from staying
				// attached to the target after a failure.
				ExecutionEventNotifier.ExecutionEventOccur += TargetObject_ExecutionEventOccur;
			}
			try
			{
				return ExecuteAction(targetObjectArg);
			}
			finally
			{
				// Remove event handler

				if (ExecutionEventNotifier != null)
				{
					ExecutionEventNotifier.ExecutionEventOccur -= TargetObject_ExecutionEventOccur;
				}
			}
		}

        void TargetObject_ExecutionEventOccur(object sender, ADS.ExecutionEventOccurEventArgs e)
        {
	    OnExecutionEventOccur(e);
        }
        #endregion

        #region IAdmAction2 Members for actions that support xml serialization of properties

        /// <summary>
        /// Gets or sets a textual description of the operation.
        /// </summary>
        [DirectorySerializableMember("description")]
        public string CustomDescription
        {
            get
            {
                return this.customDescription;
            }
            set
            {
                this.customDescription = value;
            }
        }

        #endregion // IAdmAction2 Members

        #region IAdmAction3 Members

        /// <summary>
        /// This method is called by Adaxes in .NET for the
        /// IAdmAction2 COM-interface's members to be exposed in ROT.
        /// </summary>
        public void PingIAdmAction2()
        {
            // Nothing to do here.
        }

        #endregion // IAdmAction3 Members

        #region IActionWithReason

        /// <summary>
        /// The operation reason.
        /// </summary>
        public OperationReasonInfo OperationReason
        {
            get { return this.operationReason; }
        }

        /// <summary>
        /// Sets the operation reason.
        /// </summary>
        /// <param name="value">The operation reason.</param>
        public void SetOperationReason(OperationReasonInfo value)
        {
            this.operationReason = value;
        }

        #endregion

        #region ICommandAction Members

        /// <summary>
        /// Executes the action on the target object of the given command.
        /// </summary>
        /// <param name="command">Command that holds this action. Must not be null.</param>
        public virtual object Execute(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // This is a reference comparison: the command must wrap this very instance, not just
            // an equal action.
            if (command.Action != this)
            {
                throw new ArgumentException(
                    Strings.ErrorCanNotExecuteCommandAction,
                    "command");
            }

            try
            {
                return Execute((Interop.IAdmTop)command.TargetObject);
            }
            catch (DelayCommandException)
            {
                throw;
            }
            catch (Exception ex)
            {
                return HandleExecutionException(ex, command);
            }
        }

        private static object HandleCancelCommandException(CancelCommandException exception, ICommand command)
        {
            // A cancelled command ends in the canceled state, not the error state. Its log entry
            // carries the Win32 request-aborted code converted to an HRESULT, and nothing is
            // written to the system log.
            command.State = Daldalio.Adaxes.Interop.OPERATION_STATE_ENUM.OPERATION_STATE_CANCELED;
            int hr = Daldalio.Adaxes.Interop.ComHresult.FromWin32(Daldalio.Adaxes.Interop.ComHresult.ERROR_REQUEST_ABORTED);
            command.ExecutionLog.Add(new Daldalio.Adaxes.Adsi.AdmExecutionLogEntry(
                hr,
                MessageType.Error,
                exception.Message,
                Strings.PipelineProcessorName));

            var waitingCommands = PipelineProcessor.CommandQueue.GetWaitingCommands(command.Id);

            // Cancellation adds an extra info entry only when other commands still depend on this
            // one. More than one directly waiting command is enough. With zero or one, each
            // waiting command is checked for commands waiting on it in turn, so a single dependent
            // with its own dependents also counts.
            bool hasWaitingCommands = waitingCommands.Count > 1;

            if (!hasWaitingCommands)
            {
                foreach (var waitingCommand in waitingCommands)
                {
                    var subWaitingCommands = PipelineProcessor.CommandQueue.GetWaitingCommands(waitingCommand.Id);
                    if (subWaitingCommands.Count > 0)
                    {
                        hasWaitingCommands = true;
                        break;
                    }
                }
            }

            if (hasWaitingCommands)
            {
                command.ExecutionLog.Add(new Daldalio.Adaxes.Adsi.AdmExecutionLogEntry(
                    0,
                    MessageType.Information,
                    Strings.OperationCanceledExecutionLogMessage,
                    Strings.PipelineProcessorName));
            }
            return null;

        }

        /// <summary>
        /// Handles an error that occurred while executing of the current command.
        /// </summary>
        /// <param name="exception">The error.</param>
        /// <param name="command">The command.</param>
        /// <returns>Operation results.</returns>
        [SuppressMessage(
            "Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes",
            Justification = "Exception is not thrown but is being logged.")]
        protected virtual object HandleExecutionException(Exception exception, ICommand command)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // A wrapper exception is unwrapped first. The inner exception's type, message and
            // HRESULT are what get classified and logged, and the wrapper only adds its options.
            ExecuteActionWrapperException actionWrapperException = exception as ExecuteActionWrapperException;
            ExecuteActionWrapperExceptionOptions exceptionOptions = ExecuteActionWrapperExceptionOptions.None;

            if (actionWrapperException != null)
            {
                exception = actionWrapperException.InnerException;
                exceptionOptions = actionWrapperException.Options;
            }

            CancelCommandException cancelCommandException = exception as CancelCommandException;
            if (cancelCommandException != null)
            {
                return HandleCancelCommandException(cancelCommandException, command);
            }
            else
            {
                // The state is set to error even when DoNotAddToExecutionLog suppresses the log
                // entry.
                command.State = Daldalio.Adaxes.Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;

                if ((exceptionOptions & ExecuteActionWrapperExceptionOptions.DoNotAddToExecutionLog)
                    == ExecuteActionWrapperExceptionOptions.None)
                {
                    int hr = ExceptionHelper.ExtractHResult(exception);

                    command.ExecutionLog.Add(new Daldalio.Adaxes.Adsi.AdmExecutionLogEntry(
                        hr,
                        MessageType.Error,
                        exception.Message,
                        Strings.PipelineProcessorName));
                }

                // Only commands sent by the service are written to the system log, under event id
                // 2100, with the original, unwrapped exception attached.
                if (command.Sender == CommandSender.Service)
                {
                    var cmdException = new CommandProcessingException(
                        String.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorCommandFailedToExecuteTemplate,
                            command),
                        exception);

                    Logger.Log(
                        commandExecuteFailedEventId,
                        command,
                        new LogMessageOptions() { Exception = exception });
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Executes the operation on the target object. This is overridden in derived classes.
        /// </summary>
        protected abstract object ExecuteAction(Interop.IAdmTop targetObject);

        /// <summary>
        /// Builds operation types for this action.
        /// </summary>
        protected abstract void BuildOperationTypes(Interop.IAdmTop targetObject,
            IList<string> operationTypes);

        /// <summary>
        /// Builds the operation display data.
        /// </summary>
        protected abstract void BuildOperationDisplayData(BuildDisplayDataContext context);

        /// <summary>
        /// Returns the operation display data as an object compatible with JSON serialization.
        /// </summary>
        /// <param name="obj">A related object.</param>
        public OperationDisplayDataDto GetOperationDisplayData(ADS.IAdmObject obj)
		{
            ExceptionHelper.ThrowIfNull(obj, "obj");

			// Display data here always uses XML and short-form object names, and it keeps item
			// data and related objects, unlike the operation-name methods.
			var displayDataOptions = BuildDisplayDataOptions.Xml | BuildDisplayDataOptions.ObjectNamesInShortFormat;

			using (var context = BuildDisplayDataContext.Create(obj, displayDataOptions))
			{
                // The target is added as a related object before the subclass builds its own
                // display data, so it comes ahead of any related objects the subclass adds.
                AddRelatedTargetObjToDisplayData(context);

				BuildOperationDisplayData(context);
				var displayData = context.ResultBuilder.GetResult();

				return displayData;
			}
		}
        /// <summary>
        /// Adds the target object to the display data as a related object if required.
        /// </summary>
        protected virtual void AddRelatedTargetObjToDisplayData(BuildDisplayDataContext context)
        {
            if (context.RelatedObjectShouldBeAdded)
                context.ResultBuilder.AddRelatedObject(context.TargetObject, RelatedObjectType.TargetObject);
        }
		
		/// <summary>
		/// The XML schema type qualified name.
		/// </summary>
		protected abstract XmlQualifiedName XsdTypeQualifiedName
		{
			get;
		}

		/// <summary>
		/// The current implementation version.
		/// </summary>
		protected abstract string CurrentVersion
		{
			get;
		}

		/// <summary>
		/// Wraps the given action such that it can be executed
		/// asynchronously.  The returned command may be customized in advance
		/// (i.e. before executing).
		/// </summary>
		/// <param name="targetObject">Target object for the command to execute the action on.</param>
		/// <param name="sender">Command sender.</param>
		/// <param name="context">Context in which the operation should be executed.</param>
		public virtual ICommand ToCommand(Interop.IAdmTop targetObject, CommandSender sender, ClientContext context)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			// The cast throws InvalidCastException when the target does not implement IAdmObject.
			return new Command(this, AdsiHelper.GetPipelined((ADS.IAdmObject)targetObject, false), sender, context);
		}

		/// <summary>
		/// Processes the 'root' WriteXml call from Command.WriteXml.
		/// </summary>
		/// <param name="writer">XmlWriter instance to write the data to.</param>
		/// <remarks>Should NOT be called explicitly in any subclass.</remarks>
		public virtual void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// The xsi:type and version attributes are written first, before any other attribute of
			// the root element.
			XmlSerializationHelper.WriteXsiTypeAttribute(writer, this.XsdTypeQualifiedName);
			XmlSerializationHelper.WriteVersionAttribute(writer, this.CurrentVersion);

			// A null or empty holder id and description are not written at all. They read back as
			// null/empty, since ReadXmlPrepare resets the description to String.Empty.
			if (String.IsNullOrEmpty(this.holderId) == false)
			{
				writer.WriteAttributeString(attrHolderId, null, holderId);
			}

			if (this.operationReason != null)
			{
				// The operation reason is stored as JSON text inside an attribute, and
				// ReadXmlAttributes parses it back with FromJson.
				string json = this.operationReason.ToJson();
				writer.WriteAttributeString(attrOperationReason, null, json);
			}

			if (this.ClientContext != null)
			{
				writer.WriteStartElement(tagClientContext, adaxesNamespace);
				this.ClientContext.WriteXml(writer);
				writer.WriteEndElement();
			}

			if (String.IsNullOrEmpty(this.CustomDescription) == false)
			{
				writer.WriteElementString(tagCustomDescription, adaxesNamespace, this.CustomDescription);
			}
		}

		/// <summary>
		/// See IXmlSerializable.
		/// </summary>
		/// <remarks>Should not be used directly.</remarks>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Processes the 'root' call from Command.ReadXml.
		/// </summary>
		/// <param name="reader">XmlReader instance to read the data from.</param>
		/// <remarks>Should NOT be called explicitly in any subclass.</remarks>
		public virtual void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(
					Strings.ErrorCurrentNodeMustBeElement,
					"reader");
			}

			object state;
			ReadXmlPrepare(out state);

			this.ReadXmlAttributes(reader, state);

			// An empty root element has no children, so reading goes straight to ReadXmlComplete.
			if (reader.IsEmptyElement == false)
			{
				string elementName = reader.Name;
				string elementNamespaceUri = reader.NamespaceURI;

				// The loop stops at the end tag that matches the root's name and namespace.
				// Elements the subclass does not recognise are skipped with their whole subtree.
				// After a handler returns true only one Read follows, so a handler must leave the
				// reader on the last node it consumed.
				reader.Read();
				while (reader.EOF == false)
				{
					if ((reader.NodeType == XmlNodeType.EndElement) &&
						(reader.Name == elementName) &&
						(reader.NamespaceURI == elementNamespaceUri))
					{

						break;
					}

					if ((reader.NodeType == XmlNodeType.Element) &&
						(this.ReadXmlSubElement(reader, state) == false))
					{
						reader.Skip();
					}
					else
					{
						reader.Read();
					}
				}
			}

			this.ReadXmlComplete(state);
		}

		/// <summary>
		/// Prepares data to ReadXml.
		/// </summary>
		/// <param name="state">State.</param>
		protected virtual void ReadXmlPrepare(out object state)
		{
			// The client context and description are reset before reading. Without this, values
			// from an earlier read would survive when the XML omits them, because the writer
			// leaves out a null context and an empty description.
			state = new object();
			this.clientContext = null;
			this.CustomDescription = String.Empty;
		}

		/// <summary>
		/// Reads the attributes of the 'root' element.
		/// </summary>
		/// <param name="reader">XmlReader instance to read the data from.</param>
		/// <remarks>Should NOT be called explicitly in any subclass.</remarks>
		protected virtual void ReadXmlAttributes(XmlReader reader, object state)
		{
			// The field is set directly here, so overrides of SetHolderId are not called when
			// reading XML.
			holderId = XmlSerializationHelper.ReadStringAttribute(reader, attrHolderId, null, false);

			var operationReasonString = XmlSerializationHelper.ReadStringAttribute(reader, attrOperationReason, null, false);
			// A missing or empty attribute leaves no operation reason, matching the writer, which
			// omits the attribute when the reason is null.
			this.operationReason = string.IsNullOrEmpty(operationReasonString)
				? null
				: OperationReasonInfo.FromJson(operationReasonString);
		}

		/// <summary>
		/// Processes the 'root's subelements while reading.
		/// </summary>
		/// <param name="reader">XmlReader instance to read the data from.</param>
		/// <returns>Boolean value indicating whether the current node has been recognized.</returns>
		protected virtual bool ReadXmlSubElement(XmlReader reader, object state)
		{
			if (reader.IsStartElement(tagClientContext, adaxesNamespace))
			{
				// A fresh ClientContext is created for each clientContext element, so a later
				// element replaces an earlier one.
				this.clientContext = new ClientContext();
				this.ClientContext.ReadXml(reader);
				return true;
			}
			else if (reader.IsStartElement(tagCustomDescription, adaxesNamespace))
			{
				// When the element appears more than once, the last description read wins.
				this.CustomDescription = reader.ReadString();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Finishes reading xml.
		/// </summary>
		/// <param name="state">State.</param>
		protected virtual void ReadXmlComplete(object state)
		{
		}

		#region IAdmDirectorySerializable Members

		/// <summary>
		/// Serializes the object to the directory.
		/// </summary>
		/// <param name="targetObjectArg">The target object.</param>
		public void Serialize(Interop.IAdmTop targetObjectArg)
		{
			if (targetObjectArg == null)
			{
				throw new ArgumentNullException("targetObjectArg");
			}

			// The directory object's class must map to an action type that this instance belongs
			// to. Otherwise a COM exception with E_ADS_BAD_PARAMETER is thrown and nothing is
			// written.
			if (ActionFactory.GetActionType(
					((Interop.IADs)targetObjectArg).Class).IsInstanceOfType(this) == false)
			{
				throw new
					ComExceptionBuilder(
						E_ADS_BAD_PARAMETER,
						null)
					.CreateException();
			}

			var serializer = new DirectorySerializer();
			serializer.Serialize(this, targetObjectArg);
		}

		#endregion

    #region IValueReferenceHolder Members

        /// <summary>
        /// Resolve all value references in the object.
        /// </summary>
        /// <param name="targetObjectArg"></param>
        /// <param name="warnings"></param>
        public void ResolveValueReferences(Interop.IAdmTop targetObjectArg, out string[] warnings)
        {
            // No custom retriever is passed on this path.
            this.ResolveContainedValueReferences(targetObjectArg, null, out warnings);
        }

		/// <summary>
		/// See IAdmValueReferenceHolder.ResolveContainedValueReferences.
		/// </summary>
        public void ResolveContainedValueReferences(Interop.IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings)
        {
            // A warning list is gathered across the protected virtual override chain and then
            // returned as an array, which is empty when there are no warnings.
            List<String> allWarnings = new List<string>();

            // Resolve contained value references in the current class first.

            ResolveContainedValueReferences(targetObject, customRetriever, allWarnings);

            // Return all gathered warnings back into the output variable.

            warnings = allWarnings.ToArray();
        }

        /// <summary>
        /// Resolve possible value references in own fields.
        /// </summary>
        protected virtual void ResolveContainedValueReferences(
            Interop.IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<String> warnings)
        {
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}
            if (warnings == null)
            {
                throw new ArgumentNullException("warnings");
            }

            // The description is replaced in place by its resolved text, so a later call works on
            // text that was already resolved. Warnings are appended to the caller's list, and
            // overrides are expected to add theirs to the same list.
            if (String.IsNullOrEmpty(CustomDescription) == false)
            {
                ValueReferencesHelper resolverHelper = new ValueReferencesHelper(
                    AdsiStrings.WarningInvalidValueRefInCustomDescriptionTemplate,
                    AdsiStrings.WarningInvalidValueRefsInCustomDescriptionTemplate,
                    null);

                CustomDescription = resolverHelper.ResolveValueReference(
                	CustomDescription, targetObject, customRetriever);

                if (resolverHelper.Warnings.Length > 0)
                {
                    warnings.AddRange(resolverHelper.Warnings);
                }
            }
        }

        /// <summary>
        /// The identifier of the object that holds this operation. Optional.
        /// </summary>
        public string HolderId
        {
            get { return holderId; }
            // The setter goes through SetHolderId so overrides see every assignment made through
            // this property.
            set { SetHolderId(value); }
        }

        /// <summary>
        /// Sets the holder identifier.
        /// </summary>
        /// <param name="id">The id.</param>
        protected virtual void SetHolderId(string id)
        {
            holderId = id;
        }

        #endregion

        #region IExecutionEventNotifier Members

        /// <summary>
        /// The event handler that should be called to notify about
        /// something significant occurring during action execution.
        /// </summary>
        public event EventHandler<ADS.ExecutionEventOccurEventArgs> ExecutionEventOccur;

        #endregion

        #region IExecutionEventNotifier protected Members

        /// <summary>
        /// Calls event handler for the ExecutionEventOccur event.
        /// </summary>
        /// <param name="args">The args.</param>
        protected virtual void OnExecutionEventOccur(Adsi.ExecutionEventOccurEventArgs args)
        {

			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

            // When there are no subscribers the event is simply not raised. A null args value is
            // rejected before that check.
            if (ExecutionEventOccur != null)
            {
                ExecutionEventOccur(this, args);
            }
        }
        #endregion
    }
}
