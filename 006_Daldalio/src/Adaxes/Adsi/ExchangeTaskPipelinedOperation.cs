using System;
using System.Globalization;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// A pipelined Exchange task on a recipient (create or delete a mailbox, create a linked
    /// mailbox, mail-enable or mail-disable): it runs an <see cref="ExchangeTaskAction"/> through
    /// the pipeline. The arguments follow the task type, in the order the callers pass them:
    /// create mailbox (alias, storage database path); create linked mailbox (name, user logon
    /// name, organizational unit, alias, storage database, mailbox domain, address book policy,
    /// whether to build unique names); mail-enable (alias, e-mail address, address type,
    /// administrative group path); delete mailbox and mail-disable take none.
    /// </summary>
    internal class ExchangeTaskPipelinedOperation : PipelinedObjectOperation
    {
        private readonly ADM_EXCHANGETASKTYPE_ENUM taskType;
        private readonly object[] arguments;

        public ExchangeTaskPipelinedOperation(AdmObjectPipelined parentObject,
            ADM_EXCHANGETASKTYPE_ENUM taskType, params object[] arguments)
            : base(parentObject)
        {
            this.taskType = taskType;
            this.arguments = arguments ?? new object[0];
        }

        protected override string BuildOperationNameWithoutCommand()
        {
            string template;
            switch (taskType)
            {
                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX:
                    template = ActionNameTemplates.ExchangeCreateMailboxPresentGeneralCapitalized;
                    break;
                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_DELETEMAILBOX:
                    template = ActionNameTemplates.ExchangeDeleteMailboxPresentCapitalized;
                    break;
                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE:
                    template = ActionNameTemplates.ExchangeMailEnablePresentGeneralCapitalized;
                    break;
                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILDISABLE:
                    template = ActionNameTemplates.ExchangeMailDisablePresentCapitalized;
                    break;
                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX:
                    template = ActionNameTemplates.ExchangeCreateLinkedMailboxPresentGeneralCapitalized;
                    break;
                default:
                    return null;
            }

            return string.Format(CultureInfo.CurrentCulture, template, ObjectNameForOperationName);
        }

        protected override ICommand CreateCommand(bool resolveValueRefs)
        {
            ClientContext clientContext = ParentObject.ObjectInfo.ClientContext;
            var action = new ExchangeTaskAction(clientContext, false)
            {
                TaskType = taskType
            };

            switch (taskType)
            {
                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATEMAILBOX:
                    action.MailAlias = (string)GetArgument(0);
                    action.MailboxStorageDatabase = BindToObject((string)GetArgument(1), clientContext);
                    break;

                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_MAILENABLE:
                    action.MailAlias = (string)GetArgument(0);
                    action.TargetMailAddress = (string)GetArgument(1);
                    action.TargetMailAddressType = (string)GetArgument(2);
                    action.AdministrativeGroup = BindToObject((string)GetArgument(3), clientContext);
                    break;

                case ADM_EXCHANGETASKTYPE_ENUM.ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX:
                    action.Name = (string)GetArgument(0);
                    action.UserLogonName = (string)GetArgument(1);
                    action.OrganizationalUnit = (IAdmObjectReference)GetArgument(2);
                    action.MailAlias = (string)GetArgument(3);
                    action.MailboxStorageDatabase = (IADs)GetArgument(4);
                    action.MailboxDomain = (string)GetArgument(5);
                    action.AddressBookPolicy = (IAdmObjectReference)GetArgument(6);
                    action.NeedBuildUniqueNames = GetArgument(7) is bool needBuildUniqueNames ? needBuildUniqueNames : true;
                    break;
            }

            return action.ToCommand(ParentObject.NonPipelinedObject, CommandSender.Client, clientContext);
        }

        private object GetArgument(int index)
        {
            return index < arguments.Length ? arguments[index] : null;
        }

        /// <summary>
        /// An empty path leaves the object unset, so the task selects it itself.
        /// </summary>
        private static IADs BindToObject(string path, ClientContext clientContext)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            return (IADs)AdmObjectBinder.BindToObject(path, clientContext, false);
        }
    }
}
