/*
 * Holds one approval request as a fixed set of values for the web app. The constructor takes every
 * value at once and stores each in a readonly field, and each property returns its field
 * unchanged. Nothing is computed, validated or fetched here, so whatever the building code passes
 * in, nulls included, is exactly what readers get back. The two IsCurrentUser flags are set when
 * the model is built and describe the user it was built for, not whoever reads it later.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestModel
    {
        /// <summary>
        /// No argument is checked, so null strings, a null target object or a null array are stored
        /// as given and only surface when a reader uses them.
        /// </summary>
        public ApprovalRequestModel(
            Guid id,
            string description,
            ADM_APPROVALSTATE_ENUM status,
            DateTime requestDate,
            DirectoryObjectKey initiator,
            string initiatorDisplayName,
            bool isInitiatorScheduledTask,
            DirectoryObjectKey processedBy,
            string reason,
            bool isCurrentUserInitiator,
            bool isCurrentUserApprover,
            DirectoryObjectDto targetObject,
            string[] operationTypeNames,
            ApprovalRequestExtraDescription extraDescription,
            DateTime? processedDate
            )
        {
            this.id = id;
            this.description = description;
            this.status = status;
            this.requestDate = requestDate;
            this.initiator = initiator;
            this.initiatorDisplayName = initiatorDisplayName;
            this.isInitiatorScheduledTask = isInitiatorScheduledTask;
            this.processedBy = processedBy;
            this.reason = reason;
            this.isCurrentUserInitiator = isCurrentUserInitiator;
            this.isCurrentUserApprover = isCurrentUserApprover;
            this.targetObject = targetObject;
            // The array reference is kept, not copied, so later changes to the caller's array show
            // through OperationTypeNames.
            this.operationTypeNames = operationTypeNames;
            this.extraDescription = extraDescription;
            // Nullable, unlike RequestDate; nothing here checks it against Status, so the caller
            // decides when it is set.
            this.processedDate = processedDate;
        }

        public Guid Id
        {
            get
            {
                return this.id;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public ADM_APPROVALSTATE_ENUM Status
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

        public DirectoryObjectKey Initiator
        {
            get
            {
                return this.initiator;
            }
        }

        public string InitiatorDisplayName
        {
            get
            {
                return this.initiatorDisplayName;
            }
        }

        public bool IsInitiatorScheduledTask
        {
            get
            {
                return this.isInitiatorScheduledTask;
            }
        }

        public DirectoryObjectKey ProcessedBy
        {
            get
            {
                return this.processedBy;
            }
        }

        public string Reason
        {
            get
            {
                return this.reason;
            }
        }

        /// <summary>
        /// Fixed at construction from the caller's view of the current user; it is never
        /// recomputed, so a model kept after the user changes still reports the old answer.
        /// </summary>
        public bool IsCurrentUserInitiator
        {
            get
            {
                return this.isCurrentUserInitiator;
            }
        }

        public bool IsCurrentUserApprover
        {
            get
            {
                return this.isCurrentUserApprover;
            }
        }

        public DirectoryObjectDto TargetObject
        {
            get
            {
                return this.targetObject;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so a reader that writes to an element changes what
        /// every other reader of this model sees.
        /// </summary>
        public string[] OperationTypeNames
        {
            get
            {
                return this.operationTypeNames;
            }
        }

        public ApprovalRequestExtraDescription ExtraDescription
        {
            get
            {
                return this.extraDescription;
            }
        }

        public DateTime? ProcessedDate
        {
            get
            {
                return this.processedDate;
            }
        }

        /// <summary>
        /// Every field is readonly and assigned only in the constructor, so the model's own values
        /// never change after creation; only the contents of objects it points to, such as the
        /// array, can.
        /// </summary>
        private readonly Guid id;
        private readonly string description;
        private readonly ADM_APPROVALSTATE_ENUM status;
        private readonly DateTime requestDate;
        private readonly DirectoryObjectDto targetObject;
        private readonly DirectoryObjectKey initiator;
        private readonly string initiatorDisplayName;
        private readonly bool isInitiatorScheduledTask;
        private readonly DirectoryObjectKey processedBy;
        private readonly string reason;
        private readonly bool isCurrentUserInitiator;
        private readonly bool isCurrentUserApprover;
        private readonly string[] operationTypeNames;
        private readonly ApprovalRequestExtraDescription extraDescription;
        private readonly DateTime? processedDate;
    }
}
