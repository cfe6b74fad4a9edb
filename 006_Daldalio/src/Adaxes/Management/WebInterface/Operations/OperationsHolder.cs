/*
 * Keeps one OperationBase instance per OperationType, builds a default for every known operation
 * on first use, and lets XML serialization lay stored settings over those defaults. On read, each
 * deserialized element replaces the default for its type and is marked persisted. On write, only
 * persisted operations are emitted, so untouched defaults never appear in the XML. Elements the
 * serializer does not recognize are kept in UnknownElements and are written back on serialization.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	public class OperationsHolder
	{
		/// <summary>
		/// Stays null until OperationsMap is first read, and is then filled by CreateAllOperations.
		/// </summary>
		private Dictionary<OperationType, OperationBase> operationsMap;

		private XmlElement[] unknownElements;

		/// <summary>
		/// Because the map is built on first access, the XML setter below fills in the defaults
		/// before overriding them, so types missing from the XML still have an entry.
		/// </summary>
		public IDictionary<OperationType, OperationBase> OperationsMap
		{
			get
			{
				if (operationsMap == null)
				{
					return operationsMap = CreateAllOperations();
				}
				return operationsMap;
			}
		}

		/// <summary>
		/// Each element name maps to one concrete operation class. The serializer picks the class
		/// by name on read and the name by runtime type on write, so a new operation needs an
		/// attribute here as well as an entry in CreateAllOperations.
		/// </summary>
		[XmlElement("view", Type = typeof(ViewOperation))]
		[XmlElement("addMembers", Type = typeof(AddMembersOperation))]
		[XmlElement("addToGroup", Type = typeof(AddToGroupOperation))]
		[XmlElement("changePassword", Type = typeof(ChangePasswordOperation))]
		[XmlElement("copy", Type = typeof(CopyOperation))]
		[XmlElement("create", Type = typeof(CreateOperation))]
		[XmlElement("delete", Type = typeof(DeleteOperation))]
		[XmlElement("disableAccount", Type = typeof(DisableAccountOperation))]
		[XmlElement("edit", Type = typeof(EditOperation))]
		[XmlElement("editUserAdvancedParameters", Type = typeof(EditUserAdvancedParametersOperation))]
		[XmlElement("enableAccount", Type = typeof(EnableAccountOperation))]
		[XmlElement("exchangeTasks", Type = typeof(ExchangeTasksOperation))]
		[XmlElement("export", Type = typeof(ExportOperation))]
		[XmlElement("move", Type = typeof(MoveOperation))]
		[XmlElement("rename", Type = typeof(RenameOperation))]
		[XmlElement("resetAccount", Type = typeof(ResetAccountOperation))]
		[XmlElement("resetPassword", Type = typeof(ResetPasswordOperation))]
		[XmlElement("sendMail", Type = typeof(SendEmailOperation))]
		[XmlElement("sendSMS", Type = typeof(SendSmsOperation))]
		[XmlElement("unlockAccount", Type = typeof(UnlockAccountOperation))]
		[XmlElement("restoreDeletedObject", Type = typeof(RestoreObjectOperation))]
		[XmlElement("addToBasket", Type = typeof(AddToBasketOperation))]
		[XmlElement("exportVCard", Type = typeof(ExportVCardOperation))]
		[XmlElement("createMailbox", Type = typeof(CreateMailboxOperation))]
		[XmlElement("moveMailbox", Type = typeof(MoveMailboxOperation))]
		[XmlElement("deleteMailbox", Type = typeof(DeleteMailboxOperation))]
		[XmlElement("deleteEmail", Type = typeof(DeleteEmailOperation))]
		[XmlElement("establishEmail", Type = typeof(EstablishEmailOperation))]
		[XmlElement("establishEmailOnGroup", Type = typeof(EstablishEmailOnGroupOperation))]
		[XmlElement("editExchangeProperties", Type = typeof(EditExchangePropertiesOperation))]
		[XmlElement("convertToSharedMailbox", Type = typeof(ConvertToSharedMailboxOperation))]
        [XmlElement("convertToRegularMailbox", Type = typeof(ConvertToRegularMailboxOperation))]
        [XmlElement("resetMultifactorAuthentication", Type = typeof(ResetMfaOperation))]
        [XmlElement("convertMailbox", Type = typeof(ConvertMailboxOperation))]
		[XmlElement("removeMembers", Type = typeof(RemoveMembersOperation))]
        [XmlElement("removeFromGroup", Type = typeof(RemoveFromGroupOperation))]
        public OperationBase[] OperationsInternal
		{
			get
			{
				// Capacity is set to the full map size, which is an upper bound on the persisted
				// count.
				var persistedOperations = new List<OperationBase>(OperationsMap.Values.Count);

				foreach (var operation in OperationsMap.Values)
				{
					// Operations that are still at their defaults are left out of the XML.
					if (operation.IsPersisted)
						persistedOperations.Add(operation);
				}

				return persistedOperations.ToArray();
			}
			set
			{
				// A null array leaves all defaults in place.
				if (value != null)
				{
					foreach (var operation in value)
					{
						// Marking the operation persisted makes the getter write it back. If two
						// elements have the same type, the later one stays in the map.
						operation.IsPersisted = true;
						OperationsMap[operation.OperationType] = operation;
					}
				}
			}
		}

		[XmlAnyElement]
		public XmlElement[] UnknownElements
		{
			get => unknownElements;
			set => unknownElements = value;
		}

		/// <summary>
		/// Creates a fresh default instance of every operation class. Each call returns a new
		/// dictionary, so separate holders share no instances.
		/// </summary>
		private static Dictionary<OperationType, OperationBase> CreateAllOperations()
		{
			var operationsMap = new Dictionary<OperationType, OperationBase>();


			AddOperation(operationsMap, new AddMembersOperation());
			AddOperation(operationsMap, new AddToGroupOperation());
			AddOperation(operationsMap, new ChangePasswordOperation());
			AddOperation(operationsMap, new CopyOperation());
			AddOperation(operationsMap, new CreateOperation());
			AddOperation(operationsMap, new DeleteOperation());
			AddOperation(operationsMap, new DisableAccountOperation());
			AddOperation(operationsMap, new EditOperation());
			AddOperation(operationsMap, new EditUserAdvancedParametersOperation());
			AddOperation(operationsMap, new EnableAccountOperation());
			AddOperation(operationsMap, new ExchangeTasksOperation());
			AddOperation(operationsMap, new ExportOperation());
			AddOperation(operationsMap, new MoveOperation());
			AddOperation(operationsMap, new RenameOperation());
			AddOperation(operationsMap, new ResetAccountOperation());
			AddOperation(operationsMap, new ResetPasswordOperation());
			AddOperation(operationsMap, new SendEmailOperation());
			AddOperation(operationsMap, new SendSmsOperation());
			AddOperation(operationsMap, new UnlockAccountOperation());
			AddOperation(operationsMap, new ViewOperation());
			AddOperation(operationsMap, new RestoreObjectOperation());
			AddOperation(operationsMap, new AddToBasketOperation());
			AddOperation(operationsMap, new ExportVCardOperation());
			AddOperation(operationsMap, new CreateMailboxOperation());
			AddOperation(operationsMap, new MoveMailboxOperation());
			AddOperation(operationsMap, new DeleteMailboxOperation());
			AddOperation(operationsMap, new DeleteEmailOperation());
			AddOperation(operationsMap, new EstablishEmailOperation());
			AddOperation(operationsMap, new EstablishEmailOnGroupOperation());
			AddOperation(operationsMap, new EditExchangePropertiesOperation());
			AddOperation(operationsMap, new ConvertToSharedMailboxOperation());
            AddOperation(operationsMap, new ConvertToRegularMailboxOperation());
            AddOperation(operationsMap, new ResetMfaOperation());
            AddOperation(operationsMap, new ConvertMailboxOperation());
			AddOperation(operationsMap, new RemoveMembersOperation());
            AddOperation(operationsMap, new RemoveFromGroupOperation());

            return operationsMap;
		}

		private static void AddOperation(Dictionary<OperationType, OperationBase> operations, OperationBase operation)
		{
			// Dictionary.Add throws ArgumentException when two classes report the same
			// OperationType, so each class must return a distinct type.
			operations.Add(operation.OperationType, operation);
		}
	}
}
