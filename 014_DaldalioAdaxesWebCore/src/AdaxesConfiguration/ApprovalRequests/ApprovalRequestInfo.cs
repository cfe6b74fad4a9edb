/*
 * Holds an immutable snapshot of one approval request. It stores the request's id, description,
 * state and request date, plus an optional processed date. It also keeps the operation type names,
 * the processing reason, and the GUIDs of the requestor, the target object, the target's parent
 * and whoever processed the request. The constructor validates only the description; any other
 * value is accepted as given. The one normalization is that a null list of operation type names
 * becomes an empty array.
 */
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	public class ApprovalRequestInfo
	{
		private readonly Guid id;
		private readonly ApprovalRequestDescription description;
		private readonly ApprovalRequestState status;
		private readonly DateTime requestDate;
		/// <summary>
		/// The processed date is nullable and is stored exactly as passed, including null.
		/// </summary>
		private readonly DateTime? processedDate;
		private readonly string[] operationTypeNames;
		private readonly string processingReason;
		private readonly Guid requestorGuid;
		/// <summary>
		/// These three GUIDs are optional and may be null independently of each other.
		/// </summary>
		private readonly Guid? targetObjectGuid;
		private readonly Guid? targetObjectParentGuid;
		private readonly Guid? processedByGuid;

		public ApprovalRequestInfo(Guid id, ApprovalRequestDescription description, ApprovalRequestState status, DateTime requestDate, DateTime? processedDate, string[] operationTypeNames, string processingReason, Guid requestorGuid, Guid? targetObjectGuid, Guid? targetObjectParentGuid, Guid? processedByGuid)
		{
			if (description == null)
			{
				throw new ArgumentNullException("description");
			}
			this.id = id;
			this.description = description;
			this.status = status;
			this.requestDate = requestDate;
			this.processedDate = processedDate;
			// Replacing null with an empty array means OperationTypeNames never returns null.
			this.operationTypeNames = operationTypeNames ?? Array.Empty<string>();
			this.processingReason = processingReason;
			this.requestorGuid = requestorGuid;
			this.targetObjectGuid = targetObjectGuid;
			this.targetObjectParentGuid = targetObjectParentGuid;
			this.processedByGuid = processedByGuid;
		}

		public Guid Id
		{
			get
			{
				return this.id;
			}
		}

		public ApprovalRequestDescription Description
		{
			get
			{
				return this.description;
			}
		}

		public ApprovalRequestState Status
		{
			get
			{
				return this.status;
			}
		}

		public DateTime RequestDate
		{
			get
			{
				return this.requestDate;
			}
		}

		public DateTime? ProcessedDate
		{
			get
			{
				return this.processedDate;
			}
		}

		public string[] OperationTypeNames
		{
			get
			{
				// The stored array itself is returned, so a caller that changes its elements
				// changes this object.
				return this.operationTypeNames;
			}
		}

		public string ProcessingReason
		{
			get
			{
				return this.processingReason;
			}
		}

		public Guid RequestorGuid
		{
			get
			{
				return this.requestorGuid;
			}
		}

		public Guid? TargetObjectGuid
		{
			get
			{
				return this.targetObjectGuid;
			}
		}

		public Guid? TargetObjectParentGuid
		{
			get
			{
				return this.targetObjectParentGuid;
			}
		}

		public Guid? ProcessedByGuid
		{
			get
			{
				return this.processedByGuid;
			}
		}
	}
}
