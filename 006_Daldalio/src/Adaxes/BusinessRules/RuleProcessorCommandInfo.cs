/*
 * Holds a command, an optional approval request, the business rule being applied and an
 * actions/conditions set identifier together. Everything is fixed at construction except one
 * settable flag that marks whether the command is itself an approval request.
 */
using System;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.BusinessRules
{
	internal class RuleProcessorCommandInfo
	{
		private readonly ICommand command;
		private readonly ICommand approvalRequest;
		private readonly IAdmBusinessRule rule;
		/// <summary>
		/// The only mutable field; it starts false and changes only through
		/// IsCommandApprovalRequest.
		/// </summary>
		private bool commandIsApprovalRequest;
		private readonly Guid actionsConditionsSetGuid;
		public RuleProcessorCommandInfo(ICommand command, ICommand approvalRequest, IAdmBusinessRule rule, Guid actionsConditionsSetGuid)
		{
			if (command == null)
			{
				throw new ArgumentNullException(nameof(command));
			}
			if (rule == null)
			{
				throw new ArgumentNullException(nameof(rule));
			}
			this.command = command;
			// Unlike command and rule, approvalRequest is not checked, so it may be null and
			// callers of ApprovalRequest must allow for that.
			this.approvalRequest = approvalRequest;
			this.rule = rule;
			this.actionsConditionsSetGuid = actionsConditionsSetGuid;
		}
		public ICommand Command
		{
			get
			{
				return command;
			}
		}
		public ICommand ApprovalRequest
		{
			get
			{
				return approvalRequest;
			}
		}
		public IAdmBusinessRule Rule
		{
			get
			{
				return rule;
			}
		}
		public bool IsCommandApprovalRequest
		{
			get
			{
				return commandIsApprovalRequest;
			}
			set
			{
				commandIsApprovalRequest = value;
			}
		}
		public Guid ActionsConditionsSetGuid
		{
			get
			{
				return actionsConditionsSetGuid;
			}
		}
	}
}
