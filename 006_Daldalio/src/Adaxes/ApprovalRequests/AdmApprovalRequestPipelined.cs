/*
 * Exposes an approval request through its pipelined COM wrapper. Most properties map directly to
 * directory attributes through Get and Put, or delegate to AdmApprovalRequestHelper. Approve,
 * ApproveEx, Deny and Cancel all go through ProcessRequest, which sets and commits the state,
 * reason, processor and processing time together. The notification permission checks and
 * CanModifyProperty run against the wrapped non-pipelined object. Modifying the action to approve
 * runs as a pipelined operation that builds a ModifyActionToApproveAction command.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.ApprovalRequests
{
	[ComVisible(true)]
	public class AdmApprovalRequestPipelined : AdmContainerPipelined, IAdmApprovalRequest5, IModifyActionToApprove
	{
		public AdmApprovalRequestPipelined(AdmApprovalRequest nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#region IAdmApprovalRequestPipelined Members

		public IAdmTop Requestor
		{
			// The requestor is stored as a GUID plus domain attribute pair and resolved back to an
			// object by AdsiHelper.
			get { return AdsiHelper.GetObjectByGuidAndDomainAttributes(this, "adm-ApprovalRequestorGuid", "adm-ApprovalRequestorDomain"); }
			set { AdsiHelper.SetObjectGuidAndDomainAttributes(this, value, "adm-ApprovalRequestorGuid", "adm-ApprovalRequestorDomain"); }
		}

		public IAdmTop ProcessedBy
		{
			get { return AdsiHelper.GetObjectByGuidAndDomainAttributes(this, "adm-ProcessedByGuid", "adm-ProcessedByObjectDomain"); }
			set { AdsiHelper.SetObjectGuidAndDomainAttributes(this, value, "adm-ProcessedByGuid", "adm-ProcessedByObjectDomain"); }
		}

		public string DescriptionOfOperationToApprove
		{
			get { return Get("adm-DescriptionOfOperationToApprove") as string; }
			set { Put("adm-DescriptionOfOperationToApprove", value); }
		}

		public string DescriptionOfOperationToApproveXml
		{
			get { return Get("adm-DescriptionOfOperationToApproveXml") as string; }
			set { Put("adm-DescriptionOfOperationToApproveXml", value); }
		}

		public ADM_APPROVALSTATE_ENUM ApprovalState
		{
			// The state is stored as an int, and the getter casts the raw Get result straight to
			// the enum.
			get { return (ADM_APPROVALSTATE_ENUM) Get("adm-ApprovalState"); }
			set { Put("adm-ApprovalState", (int) value); }
		}

		public DateTime CreationDate
		{
			// The helper's creation date is converted to UTC here, whereas ProcessingDateUtc reads
			// the processing time directly as UTC.
			get { return AdmApprovalRequestHelper.GetRequestCreationDate(this).ToUniversalTime(); }
		}

		public IAdmTop TargetObject
		{
			// The target and its parent are held as GUID attributes. The empty GUID stands for
			// none and reads back as null.
			get { return AdmApprovalRequestHelper.GetObjectByGuidAttribute(this, "adm-TargetObjectGuid"); }
			set { AdmApprovalRequestHelper.SetTargetObject(this, value); }
		}

		public IAdmTop TargetObjectParent
		{
			get { return AdmApprovalRequestHelper.GetObjectByGuidAttribute(this, "adm-TargetObjectParentGuid"); }
			set { AdmApprovalRequestHelper.SetGuidAttributeByObject(this, value, "adm-TargetObjectParentGuid"); }
		}

		public string DenialOrCancelingReason
		{
			get { return Get("adm-DenialOrCancelingReason") as string; }
		}

		public void Approve()
		{
			// Approve passes no reason, so any reason already stored stays in the attribute.
			AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED, null);
		}

		public void Deny(string reason)
		{
			AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED, reason);
		}

		public void Cancel(string reason)
		{
			AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED, reason);
		}

		public IAdmRequestApproversInfo GetApproversInfo()
		{
			return AdmApprovalRequestHelper.GetApproversInfo(this);
		}

		public void SetApproversInfo(IAdmRequestApproversInfo info)
		{
			AdmApprovalRequestHelper.SetApproversInfo(this, info);
		}

		public void NotifyApprovers()
		{
			IAdmApprovalRequest request = (IAdmApprovalRequest) NonPipelinedObject;
			ClientContext clientContext = ObjectInfo.ClientContext;

			// The caller must be able to approve or deny, or to cancel, under the client context.
			// Otherwise a COMException built from Win32 code 5 is thrown before any approver is
			// notified.
			if (!ApprovalRequestsCommandProcessor.CanApproveOrDeny(clientContext, request) &&
			    !ApprovalRequestsCommandProcessor.CanCancel(clientContext, request))
			{
				throw new Adsi.ComExceptionBuilder(ComHresult.FromWin32(5)).CreateException();
			}

			ApprovalRequestsCommandProcessor.NotifyApprovers(request);
		}

		#endregion

		/// <summary>
		/// Empty body that exists only to satisfy the interface member.
		/// </summary>
		public void PingIAdmApprovalRequest2()
		{ }

		#region IAdmApprovalRequest2 Members

		public string[] TypeNamesOfOperationToApprove
		{
			get => AdmApprovalRequestHelper.GetTypeNamesOfOperationToApprove(this);
			set => AdmApprovalRequestHelper.SetTypeNamesOfOperationToApprove(this, value);
		}

		#endregion

		public void PingIAdmApprovalRequest3()
		{ }

		#region IAdmApprovalRequest3 Members

		public IAdmAction ActionToApprove
		{
			get
			{
				// The action is stored as serialized bytes. An absent attribute returns null, and
				// otherwise the bytes are deserialized and cast to IAdmAction.
				object bytes = AdsiHelper.GetAttributeValue<object>((IAdmObject)this, "adm-ActionToApprove");
				if (bytes == null)
				{
					return null;
				}

				return (IAdmAction) XmlSerializationHelper.DeserializeObject(bytes as byte[]);
			}
			set
			{
				// Setting serializes the action into the attribute through Put, so the value is
				// not committed by this setter.
				byte[] bytes = XmlSerializationHelper.SerializeObject(value);
				Put("adm-ActionToApprove", bytes);
			}
		}

		/// <summary>
		/// This reads the same attribute as DenialOrCancelingReason, because ProcessRequest writes
		/// the reason for every state to adm-DenialOrCancelingReason.
		/// </summary>
		public string ApprovingReason => Get("adm-DenialOrCancelingReason") as string;

		public DateTime ProcessingDateUtc => AdmApprovalRequestHelper.GetRequestProcessingDateUtc(this);

		public void ApproveEx(string reason)
		{
			AdmApprovalRequestHelper.ProcessRequest(this, ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED, reason);
		}

		#endregion

		public void PingIAdmApprovalRequest4()
		{
		}

		#region IAdmApprovalRequest4 Members

		public OperationReasonInfo OperationReason
		{
			get { return AdmApprovalRequestHelper.GetOperationReason(this); }
		}

		#endregion

		#region IModifyActionToApprove Members

		public bool CanModifyProperty(string name, int? mask)
		{
			// The check is delegated to the wrapped object's own IModifyActionToApprove
			// implementation.
			return ((IModifyActionToApprove) NonPipelinedObject).CanModifyProperty(name, mask);
		}

		public void ModifyAction(IAdmPropertyList modifications)
		{
			ExceptionHelper.ThrowIfNull(modifications, "modifications");

			// An empty modification list returns before any operation is created, so no command
			// runs.
			if (modifications.PropertyCount == 0)
			{
				return;
			}

			var op = new ModifyActionToApproveOperation(this, modifications);
			ExecuteOperation(op, false);
		}

		public void PingIModifyActionToApprove()
		{ }

		#endregion

		#region ModifyActionToApprove operation implementation

		/// <summary>
		/// Wraps the modification list as a pipelined operation. Both the operation name and the
		/// executed command come from a new ModifyActionToApproveAction, converted against the
		/// non-pipelined object as a client-sent command in the caller's context.
		/// </summary>
		private sealed class ModifyActionToApproveOperation : PipelinedObjectOperation
		{
			private readonly IAdmPropertyList modifications;

			public ModifyActionToApproveOperation(AdmObjectPipelined parentObject, IAdmPropertyList modifications)
				: base(parentObject)
			{
				this.modifications = modifications;
			}

			protected override string BuildOperationNameWithoutCommand()
			{
				ModifyActionToApproveAction action = new ModifyActionToApproveAction { Modifications = modifications };
				ICommand command = action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
				return BuildOperationName(command);
			}

			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
				ModifyActionToApproveAction action = new ModifyActionToApproveAction { Modifications = modifications };
				return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
			}
		}
		#endregion
	}
}
