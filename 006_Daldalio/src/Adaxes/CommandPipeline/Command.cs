/*
 * Represents one action applied to one target object, carrying the caller context, sender, state,
 * execution stage, execution log and result, and runs that action through Execute. While the
 * action runs, the execution events it reports are appended to the command's log, and the value it
 * returns becomes Result. State and stage changes are broadcast through one static mediator keyed
 * by command Id, so every command object with the same Id reaches the same subscribers, clones
 * included. The command round-trips through XML: WriteXml writes attributes, then the action,
 * target, client context, log and an optional result, in the fixed order ReadXml expects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// Represent a command - an action with some object.
	/// </summary>
	[XmlSchemaProvider("GetSchema")]
	[XmlRoot("cmd", Namespace = "http://daldalio.com/adaxes")]
	public class Command: ICommand, IXmlSerializable
	{
		#region Private fields

		private Guid id;
		private ICommandAction action;
		private OPERATION_STATE_ENUM state;
		/// <summary>
		/// Taken from the culture of the thread that creates the instance; ReadXml replaces it only
		/// when the culture attribute names a known culture.
		/// </summary>
		private CultureInfo currentCulture = CultureInfo.CurrentCulture;
		private AdmExecutionLogEntryCollection executionLog;
		private CommandExecutionStage executionStage;
		private IAdmObject targetObject;
		private CommandSender sender;
		private ClientContext clientContext;
		private object result;
		/// <summary>
		/// Created on first use by EventMediator and shared by all commands in the process; it
		/// holds the StateChanged and ExecutionStageChanged subscribers for every command Id.
		/// </summary>
		private static CommandEventMediator eventMediator;
		/// <summary>
		/// Kept as an int holding trueValue or falseValue so that IsInPipeline can use
		/// Interlocked.Exchange, which has no bool overload.
		/// </summary>
		private int isInPipeline;

		private const int trueValue = 1;
		private const int falseValue = 0;

		private const string attrId = "id";
		private const string attrState = "state";
		private const string attrStage = "stage";
		private const string attrSender = "sender";
		private const string attrCurrentCulture = "currentCulture";
		private const string elementAction = "action";
		private const string elementTargetObject = "targetObject";
		private const string elementClientContext = "clientContext";
		private const string elementExecutionLog = "executionLog";
		private const string elementBinaryResult = "binaryResult";
		private const string elementXmlResult = "xmlResult";
		private const string xsdTypeCommand = "Command";

		private const string currentVersion = "1.0";

		#endregion


		#region Public events

		/// <summary>
		/// A field-backed event, unlike the two below; a MemberwiseClone copy keeps the same
		/// invocation list as the original.
		/// </summary>
		public event EventHandler<CommandEventArgs> CommandExecuting;

		/// <summary>
		/// Subscriptions are stored in the shared mediator under this command's Id, not on the
		/// instance, so a handler added here also fires for clones with the same Id and stays
		/// registered until it is removed.
		/// </summary>
		public event EventHandler<CommandEventArgs> StateChanged
		{
			add { EventMediator.Subscribe(EventType.StateChanged, Id, value); }
			remove { EventMediator.Unsubscribe(EventType.StateChanged, Id, value); }
		}

		public event EventHandler<CommandEventArgs> ExecutionStageChanged
		{
			add { EventMediator.Subscribe(EventType.ExecutionStageChanged, Id, value); }
			remove { EventMediator.Unsubscribe(EventType.ExecutionStageChanged, Id, value); }
		}

		#endregion


		#region Public properties

		/// <summary>
		/// Gets the unique id of the comand instance.
		/// </summary>
		public Guid Id
		{
			get { return id; }
		}

		/// <summary>
		/// Gets the action to perform.
		/// </summary>
		public ICommandAction Action
		{
			get { return action; }
		}

		/// <summary>
		/// Gets or sets the operation state.
		/// </summary>
		public OPERATION_STATE_ENUM State
		{
			get { return state; }
			set
			{
				// Subscribers hear only real changes; assigning the current value again raises
				// nothing.
				if (state != value) {
					state = value;
					OnStateChanged(new CommandEventArgs(this));
				}
			}
		}

		/// <summary>
		/// Gets the log containing stages of operation execution which ran by the command.
		/// </summary>
		public IAdmExecutionLogEntryCollection ExecutionLog
		{
			get { return executionLog; }
		}

		/// <summary>
		/// Gets or sets execution stage of the command.
		/// </summary>
		public CommandExecutionStage ExecutionStage
		{
			get { return executionStage; }
			set
			{
				// Same rule as State: only an actual transition, such as leaving NotExecuted,
				// reaches subscribers.
				if (executionStage != value) {
					executionStage = value;
					OnExecutionStageChanged(new CommandEventArgs(this));
				}
			}
		}

		/// <summary>
		/// Gets the target object of the command.
		/// </summary>
		public IAdmObject TargetObject
		{
			get { return targetObject; }
		}

		/// <summary>
		/// Gets the Lorverio component that created the command.
		/// </summary>
		public CommandSender Sender
		{
			get { return sender; }
		}

		/// <summary>
		/// Gets caller's security information.
		/// </summary>
		public ClientContext ClientContext
		{
			get { return clientContext; }
		}

		/// <summary>
		/// Gets the result of the <see cref="Execute()"/> method, created by the command action.
		/// </summary>
		public object Result
		{
			get { return result; }
		}

		/// <summary>
		/// Determines whether the command is currently being processed in a command pipeline.
		/// </summary>
		public bool IsInPipeline
		{
			// A stored 1 reads as true; any other stored value reads as false.
			get { return Volatile.Read(ref isInPipeline) == trueValue; }
			set { Interlocked.Exchange(ref isInPipeline, value ? trueValue : falseValue); }
		}

		/// <summary>
		/// Gets the culture information of the command caller.
		/// </summary>
		public CultureInfo CurrentCulture
		{
			get { return currentCulture; }
		}

		#endregion


		#region Constructors

		/// <summary>
		/// Instantiates a new instance of the <b>Command</b> class.
		/// </summary>
		public Command()
		{
		}

		/// <summary>
		/// Instantiates a new instance of the <b>Command</b> class.
		/// </summary>
		/// <param name="action">The command action.</param>
		/// <param name="targetObject">The target object of the command.</param>
		/// <param name="sender">The Lorverio component that created the command.</param>
		/// <param name="clientContext">The clientContext contains caller's security information.</param>
		public Command(ICommandAction action, IAdmObject targetObject, CommandSender sender, ClientContext clientContext)
			: this(Guid.NewGuid(), action, targetObject, sender, clientContext)
		{
		}

		/// <summary>
		/// Instantiates a new instance of the <b>Command</b> class.
		/// </summary>
		/// <param name="id">The unique id of this command instance.</param>
		/// <param name="action">The command action.</param>
		/// <param name="targetObject">The target object of the command.</param>
		/// <param name="sender">The Lorverio component that created the command.</param>
		/// <param name="clientContext">The clientContext contains caller's security information.</param>
		public Command(Guid id, ICommandAction action, IAdmObject targetObject, CommandSender sender, ClientContext clientContext)
		{
			// The exception parameter names reuse the XML element constants, which match this
			// constructor's parameter names; sender is not checked.
			if (action == null)
				throw new ArgumentNullException(elementAction);

			if (targetObject == null)
				throw new ArgumentNullException(elementTargetObject);

			if (clientContext == null)
				throw new ArgumentNullException(elementClientContext);

			this.id = id;
			this.action = action;
			this.targetObject = targetObject;

			// if the clientContext is created from an Lorverio COM object, force the new command sender
			ICommandSenderProvider senderProvider = clientContext as ICommandSenderProvider;
			// In this branch the sender argument is ignored, and the command keeps a new
			// ClientContext built from the given one rather than the provider object itself.
			if (senderProvider != null) {
				this.sender = senderProvider.GetCommandSender();
				this.clientContext = new ClientContext(clientContext);
			}
			else {
				this.sender = sender;
				this.clientContext = clientContext;
			}

			// A new command starts Ready and NotExecuted, with an empty log and no result; because
			// the fields are set directly, no change events are raised.
			state = OPERATION_STATE_ENUM.OPERATION_STATE_READY;
			executionLog = new AdmExecutionLogEntryCollection();
			executionStage = CommandExecutionStage.NotExecuted;
		}

		#endregion


		#region ICloneable methods

		/// <summary>
		/// Creates a new command object that is a copy of the current command instance.
		/// </summary>
		/// <returns>
		/// A new command that is a copy of this instance.
		/// </returns>
		public virtual ICommand Clone(CloneCommandOptions options)
		{
			// CloneAsNew rebuilds the command through the constructor with the same Id, action,
			// target and context, but fresh state, stage and log and no result; since the Id is
			// kept, mediator subscribers are shared.
			if ((options & CloneCommandOptions.CloneAsNew) != 0)
				return new Command(Id, Action, TargetObject, Sender, ClientContext);

			// This is a shallow copy: the clone shares the action, target object, client context,
			// result and the same execution log collection with this instance.
			ICommand newCommand = (ICommand)this.MemberwiseClone();
			// The copy starts outside any pipeline, even when the original is inside one.
			newCommand.IsInPipeline = false;

			return newCommand;
		}

		#endregion


		#region IAdmCommand methods

		/// <summary>
		/// Performs the command action with the target object. 
		/// </summary>
		public virtual void Execute()
		{
			// CommandExecuting fires before the action runs, so its handlers see the command as it
			// was before this run.
			OnCommandExecuting(new CommandEventArgs(this));

			// For an action that reports execution events, each reported entry is appended to
			// ExecutionLog while Execute runs.
			IExecutionEventNotifier notifier = Action as IExecutionEventNotifier;
			if (notifier != null)
				notifier.ExecutionEventOccur += new EventHandler<ExecutionEventOccurEventArgs>(Action_ExecutionEventOccur);

			// If the action throws, result keeps its previous value and the exception propagates
			// after the handler is detached.
			try {
				result = Action.Execute(this); // get and save the result
			}
			finally {
				// Detaching with a new delegate works because delegates compare equal by target
				// and method; doing it in finally means the action stops writing into this log
				// whether Execute returns or throws.
				if (notifier != null)
					notifier.ExecutionEventOccur -= new EventHandler<ExecutionEventOccurEventArgs>(Action_ExecutionEventOccur);
			}
		}

		#endregion


		#region IXmlSerializable methods

		/// <summary>
		/// Returns no schema; the schema is provided by the <see cref="GetSchema(XmlSchemaSet)"/> method.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads XML representation from the reader stream and populates the object with the data.
		/// </summary>
		/// <param name="reader">The input reader stream.</param>
		public virtual void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

			// All attributes of the command element are read here, before ReadStartElement moves
			// inside it.
			id = XmlSerializationHelper.ReadGuidAttribute(reader, attrId, null, true);

			int value = XmlSerializationHelper.ReadIntAttribute(reader, attrState, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(OPERATION_STATE_ENUM), value);
			// Assigned through the setter, so a differing value is broadcast to the subscribers of
			// the Id just read.
			State = (OPERATION_STATE_ENUM)value;

			value = XmlSerializationHelper.ReadIntAttribute(reader, attrStage, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(CommandExecutionStage), value);
			ExecutionStage = (CommandExecutionStage)value;

			value = XmlSerializationHelper.ReadIntAttribute(reader, attrSender, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(CommandSender), value);
			// Sender has no setter and no event, so the field is assigned directly.
			sender = (CommandSender)value;

			string culture = XmlSerializationHelper.ReadStringAttribute(reader, attrCurrentCulture, null, false);
			// A missing or unknown culture leaves the culture captured at construction, because
			// CultureNotFoundException is swallowed.
			if (culture != null) {
				try {
					currentCulture = CultureInfo.GetCultureInfo(culture);
				}
				catch (CultureNotFoundException) {
				}
			}

			// From here the child elements are read strictly in the order WriteXml writes them:
			// action, targetObject, clientContext, executionLog, then an optional result.
			reader.ReadStartElement();

			// The element's CLR type attribute decides which class is created;
			// CreateSerializableInstance rejects any type that is not both an ICommandAction and
			// IXmlSerializable.
			Type actionType = XmlSerializationHelper.ReadClrTypeAttribute(reader);
			action = (ICommandAction)CreateSerializableInstance(typeof(ICommandAction), actionType);
			((IXmlSerializable)action).ReadXml(reader);
			reader.Read();

			Type targetObjectType = XmlSerializationHelper.ReadClrTypeAttribute(reader);
			targetObject = (IAdmObject)CreateSerializableInstance(typeof(IAdmObject), targetObjectType);
			((IXmlSerializable)targetObject).ReadXml(reader);
			reader.Read();

			// The context is always rebuilt as a plain ClientContext, so the sender-provider
			// branch of the constructor never applies to deserialized commands.
			clientContext = new ClientContext();
			ClientContext.ReadXml(reader);
			reader.Read();

			// The log is replaced by a new collection, so a log that was shared with a clone is no
			// longer shared after reading.
			executionLog = new AdmExecutionLogEntryCollection();
			executionLog.ReadXml(reader);
			reader.Read();

			// WriteXml writes at most one result element: binaryResult for a result that is not
			// IXmlSerializable, xmlResult otherwise. If neither follows, result keeps the value it
			// had.
			if (reader.NodeType == XmlNodeType.Element && reader.NamespaceURI == "http://daldalio.com/adaxes" && reader.LocalName == elementBinaryResult) {
				reader.ReadStartElement();
				result = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
				reader.ReadEndElement();
			}

			if (reader.NodeType == XmlNodeType.Element && reader.NamespaceURI == "http://daldalio.com/adaxes" && reader.LocalName == elementXmlResult) {
				Type resultType = XmlSerializationHelper.ReadClrTypeAttribute(reader);
				// Only types implementing IXmlSerializable are accepted here, matching the check
				// WriteXml makes before choosing this element.
				result = CreateSerializableInstance(typeof(IXmlSerializable), resultType);
				((IXmlSerializable)result).ReadXml(reader);
				reader.Read();
			}
		}

		/// <summary>
		/// Writes the object's representation in an XML format to a writer stream.
		/// </summary>
		/// <param name="writer">The output writer stream.</param>
		public virtual void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// These attributes come first and use the virtual XsdType and CurrentVersion, so a
			// subclass writes its own type name and version.
			XmlSerializationHelper.WriteXsiTypeAttribute(writer, XsdType);
			XmlSerializationHelper.WriteVersionAttribute(writer, CurrentVersion);

			XmlSerializationHelper.WriteGuidAttribute(writer, attrId, null, Id);
			XmlSerializationHelper.WriteIntAttribute(writer, attrState, null, (int)State);
			XmlSerializationHelper.WriteIntAttribute(writer, attrStage, null, (int)ExecutionStage);
			XmlSerializationHelper.WriteIntAttribute(writer, attrSender, null, (int)Sender);
			// The culture is written by its name, which ReadXml passes back to
			// CultureInfo.GetCultureInfo.
			writer.WriteAttributeString(attrCurrentCulture, null, currentCulture.Name);

			writer.WriteStartElement(elementAction, "http://daldalio.com/adaxes");
			// The CLR type attribute lets ReadXml recreate the same concrete action class; that
			// class must implement IXmlSerializable, or the cast below throws
			// InvalidCastException.
			XmlSerializationHelper.WriteClrTypeAttribute(writer, Action.GetType());
			((IXmlSerializable)Action).WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement(elementTargetObject, "http://daldalio.com/adaxes");
			XmlSerializationHelper.WriteClrTypeAttribute(writer, TargetObject.GetType());
			((IXmlSerializable)TargetObject).WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement(elementClientContext, "http://daldalio.com/adaxes");
			ClientContext.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement(elementExecutionLog, "http://daldalio.com/adaxes");
			executionLog.WriteXml(writer);
			writer.WriteEndElement();

			// A null result writes no result element at all.
			if (Result != null) {
				IXmlSerializable serializableResult = Result as IXmlSerializable;
				if (serializableResult != null) {
					writer.WriteStartElement(elementXmlResult, "http://daldalio.com/adaxes");
					XmlSerializationHelper.WriteClrTypeAttribute(writer, Result.GetType());
					serializableResult.WriteXml(writer);
					writer.WriteEndElement();
				}
				else {
					writer.WriteStartElement(elementBinaryResult, "http://daldalio.com/adaxes");
					XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, Result);
					writer.WriteEndElement();
				}
			}
		}

		#endregion


		#region IXmlSerializable specific methods

		/// <summary>
		/// The qualified name Command in the command namespace, returned both by
		/// GetSchema(XmlSchemaSet) and by XsdType.
		/// </summary>
		private static readonly XmlQualifiedName xsdType = new XmlQualifiedName(xsdTypeCommand, "http://daldalio.com/adaxes");

		/// <summary>
		/// Returns an instance of the <see cref="XmlSchema"/> class that represents
		/// the XSD schema of this type. The schema is referenced from the <see cref="WriteXml"/> method.
		/// </summary>
		/// <param name="schemas">The schema set of the XML document.</param>
		/// <returns>The XML Schema qualified name of this type.</returns>
		/// <remarks>
		/// This static method is for documentation purpose only, since the .NET XML serialization
		/// system does not call it. Instead, the dynamically generated static method from the 
		/// generated <see cref="XmlSerializer"/> class is used.
		/// </remarks>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			// Adds the shared core schema so that the returned type name can be resolved from the
			// set.
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return xsdType;
		}

		/// <summary>
		/// Gets the XML Schema qualified name of this type.
		/// </summary>
		protected virtual XmlQualifiedName XsdType
		{
			get { return xsdType; }
		}

		/// <summary>
		/// Gets the version of the structure for the current serializable type
		/// that is used in <see cref="WriteXml"/> method. 
		/// </summary>
		protected virtual string CurrentVersion
		{
			get { return currentVersion; }
		}

		#endregion


		#region Overrides Object methods

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			// A command made with the parameterless constructor and not yet read has no action, so
			// it falls back to the type name.
			if (action != null)
				return action.GetOperationName(TargetObject, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);

			return base.ToString();
		}

		#endregion

		#region {Internal methods}

		/// <summary>
		/// Creates the clone of the given command with the specified action.
		/// </summary>
		internal static ICommand OverrideAction(ICommand command, ICommandAction action)
		{
			// Relies on Clone returning a Command. The shallow clone keeps the Id, target, log and
			// mediator subscriptions, only the action is replaced, and the original command is
			// left unchanged.
			Command overriden = (Command)command.Clone(CloneCommandOptions.None);
			overriden.action = action;

			return overriden;
		}

		#endregion

		protected virtual void OnCommandExecuting(CommandEventArgs args)
		{
			// Only handlers attached directly to this instance are called; unlike the other two
			// events, this one does not go through the mediator.
			if (CommandExecuting != null)
				CommandExecuting(this, args);
		}

		protected virtual void OnStateChanged(CommandEventArgs args)
		{
			// Delivered to every handler registered under this command's Id, whichever command
			// object it subscribed through.
			EventMediator.BroadcastEvent(EventType.StateChanged, this, args);
		}

		protected virtual void OnExecutionStageChanged(CommandEventArgs args)
		{
			EventMediator.BroadcastEvent(EventType.ExecutionStageChanged, this, args);
		}

		private void Action_ExecutionEventOccur(object senderObj, ExecutionEventOccurEventArgs e)
		{
			// Appends to the log instance this command holds, which a memberwise clone may share.
			ExecutionLog.Add(e.Entry);
		}

		private static object CreateSerializableInstance(Type requiredType, Type type)
		{
			// Apart from a null type, a type must implement both the required interface and
			// IXmlSerializable, or InvalidCastException is thrown; Activator.CreateInstance then
			// needs a public parameterless constructor.
			if (type != null && (!requiredType.IsAssignableFrom(type) || !typeof(IXmlSerializable).IsAssignableFrom(type)))
				throw new InvalidCastException();

			return Activator.CreateInstance(type);
		}

		private static CommandEventMediator EventMediator
		{
			get
			{
				// If two threads race, CompareExchange stores only the first mediator and the
				// other is discarded, so every caller reads the same instance.
				if (eventMediator == null)
					Interlocked.CompareExchange(ref eventMediator, new CommandEventMediator(), null);

				return eventMediator;
			}
		}

		private enum EventType
		{
			StateChanged,
			ExecutionStageChanged
		}

		/// <summary>
		/// Keeps one dictionary per event type, mapping command Id to a combined handler delegate;
		/// each dictionary also serves as the lock for its own reads and writes.
		/// </summary>
		private class CommandEventMediator
		{
			public void Subscribe(EventType type, Guid commandId, EventHandler<CommandEventArgs> handler)
			{
				if (handler == null)
					throw new ArgumentNullException("handler");

				var listeners = GetListenersByEventType(type);
				lock (listeners)
				{
					// The first handler creates the entry and later ones are combined into the
					// same multicast delegate; a handler added twice needs two removals.
					if (!listeners.ContainsKey(commandId))
						listeners.Add(commandId, handler);
					else if (listeners[commandId] == null)
						listeners[commandId] = handler;
					else
						listeners[commandId] += handler;
				}
			}

			public void Unsubscribe(EventType type, Guid commandId, EventHandler<CommandEventArgs> handler)
			{
				if (handler == null)
					throw new ArgumentNullException("handler");

				var listeners = GetListenersByEventType(type);
				lock (listeners)
				{
					if (!listeners.ContainsKey(commandId))
						return;

					// Delegate subtraction removes the last matching occurrence; when nothing
					// remains the Id is removed, so entries do not build up after their last
					// handler leaves.
					var remaining = listeners[commandId] - handler;
					if (remaining == null)
						listeners.Remove(commandId);
					else
						listeners[commandId] = remaining;
				}
			}

			public void BroadcastEvent(EventType type, object source, CommandEventArgs eventArgs)
			{
				if (eventArgs == null)
					throw new ArgumentNullException("eventArgs");

				var listeners = GetListenersByEventType(type);
				EventHandler<CommandEventArgs> handler;
				lock (listeners)
				{
					// The lookup uses the Id of the command in the event args, not the source
					// object.
					if (!listeners.ContainsKey(eventArgs.Command.Id))
						return;

					handler = listeners[eventArgs.Command.Id];
					if (handler == null)
						return;
				}

				// The delegate is taken under the lock and invoked outside it, so handlers can
				// subscribe or unsubscribe without waiting on this lock; delegates are immutable,
				// so later changes do not alter this call.
				try
				{
					handler(source, eventArgs);
				}
				catch (NullReferenceException)
				{
					// thrown when the last event subscriber unsubscribes 
					// while we're about to do invocation
				}
			}

			private Dictionary<Guid, EventHandler<CommandEventArgs>> GetListenersByEventType(EventType type)
			{
				// Each event type maps to its own dictionary; an undefined value throws
				// ArgumentOutOfRangeException.
				switch (type)
				{
					case EventType.StateChanged:
						return changeStateListeners;
					case EventType.ExecutionStageChanged:
						return changeExecutionStageListeners;

					default:
						throw new ArgumentOutOfRangeException("type");
				}
			}

			private readonly Dictionary<Guid, EventHandler<CommandEventArgs>> changeStateListeners = new Dictionary<Guid, EventHandler<CommandEventArgs>>();
			private readonly Dictionary<Guid, EventHandler<CommandEventArgs>> changeExecutionStageListeners = new Dictionary<Guid, EventHandler<CommandEventArgs>>();
		}
	}

	internal static class CommandExtensions
	{
		public static AdmOperationInfo ToOperationInfo(this ICommand command)
		{
			// The operation is named through ToString and marked completed only when State is
			// OPERATION_STATE_COMPLETED.
			var info = new AdmOperationInfo(command.ToString(), command.TargetObject.ADsPath, command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED);
			// Log entries are copied into the info's own log rather than sharing the command's
			// collection.
			command.ExecutionLog.CopyTo(info.ExecutionLog);

			return info;
		}
	}
}
