/*
 * Builds the Exchange task menu for the target object and then runs or routes the chosen task.
 * LoadView hides the panel when there is no target or no allowed Exchange operations. It then
 * resets every task flag to hidden and turns some back on. A recipient whose location is external
 * gets only the Exchange properties task. Other objects, in a domain that supports Exchange, get a
 * set chosen by recipient type. Configuration parameters and the allowed-operations info then
 * apply, and the panel hides if no task is left. TaskSelected redirects page-based tasks to
 * ExchangeTasks.aspx and runs the delete, mail-disable and attribute-removal tasks directly.
 */
using System;
using System.Collections.Specialized;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using ADM_EXCHANGERECIPIENTLOCATION_ENUM = Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTLOCATION_ENUM;
using ADM_EXCHANGERECIPIENTTYPE_ENUM = Daldalio.Adaxes.Interop.Adsi.Exchange.ADM_EXCHANGERECIPIENTTYPE_ENUM;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    public class ExchangeTaskOperationPanelPresenter : AdditionalOperationPanelPresenter
    {
        public ExchangeTaskOperationPanelPresenter(IAdditionalOperationPanel view)
            : base(view)
        { }

        protected override void InitView()
        {
            base.InitView();

            var buttonControl = (IExchangeTasksRollupButton)View.MainControl;
            buttonControl.TaskSelected += ExchangeTasksRollupButton_TaskSelected;
        }

        protected override void LoadView()
        {
            base.LoadView();

            if (View.TargetObject == null)
            {
                View.Visible = false;
                return;
            }

            ExchangeAllowedOperationsInfo infoExchange = View.TargetObject.AllowedOperationsInfo.ExchangeOperationsInfo;
            // An empty AllowedOperations list hides the panel before any Exchange interface is
            // queried.
            if (infoExchange.AllowedOperations.Count == 0)
            {
                View.Visible = false;
                return;
            }


            var buttonControl = (IExchangeTasksRollupButton)View.MainControl;
            bool isGcMailLocation = false;

            // Any exception from the ping treats the object as not supporting
            // IAdmExchangeMailOps2. isGcMailLocation then stays false and the domain-based path
            // below is used.
            var opsGc = View.TargetObject.AdmObject as IAdmExchangeMailOps2;
            if (opsGc != null)
            {
                try
                {
                    opsGc.PingIAdmExchangeMailOps2();
                }
                catch (Exception)
                {
                    opsGc = null;
                }
            }

            if (opsGc != null)
            {
                // Only the EXTERNAL recipient location sets isGcMailLocation. That case shows
                // Exchange properties alone and skips the domain and recipient-type checks.
                isGcMailLocation = opsGc.RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXTERNAL;
            }

            // Every flag is cleared first, so no task shows unless a branch below sets it.
            buttonControl.ExchangePropertiesVisible = false;

            buttonControl.CreateMailboxVisible = false;
            buttonControl.MoveMailboxVisible = false;
            buttonControl.DeleteMailboxVisible = false;
            buttonControl.MailEnableVisible = false;
            buttonControl.GroupMailEnableVisible = false;
            buttonControl.MailDisableVisible = false;
            buttonControl.RemoveExchangeAttributesVisible = false;

            if (isGcMailLocation)
            {
                buttonControl.ExchangePropertiesVisible = true;
            }
            else
            {
                // The domain name is taken from the object's path and looked up in a
                // ManagedDomainCache built for this request. A domain without Exchange support
                // hides the whole panel.
                var domainName = AdsiHelper.GetObjectDomain(View.TargetObject.Path);
                var domainCache = new ManagedDomainCache(View.Context);
                var domain = domainCache.GetDomain(domainName);
                if (!domain.IsExchangeSupported)
                {
                    View.Visible = false;
                    return;
                }

                var ops = View.TargetObject.AdmObject as IAdmExchangeMailOps;
                // Whether the object also implements IAdmExchangeMailboxOps decides if Create
                // Mailbox can be offered for a recipient with type NONE.
                bool isMailboxEnabled = View.TargetObject.AdmObject is IAdmExchangeMailboxOps;

                if (ops == null)
                {
                    View.Visible = false;
                    return;
                }

                // Removing Exchange attributes is offered for every recipient type that reaches
                // this point, including CORRUPTED, which adds nothing else.
                buttonControl.RemoveExchangeAttributesVisible = true;

                // Example: a group with type NONE gets GroupMailEnable, plus CreateMailbox only if
                // it supports mailbox operations and is not disabled. A MAILBOXENABLED object gets
                // delete, move and properties. A type not listed here adds nothing beyond
                // attribute removal.
                switch (ops.RecipientType)
                {
                    case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_CORRUPTED:
                        {
                            break;
                        }

                    case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE:
                        {
                            if (isMailboxEnabled && !View.TargetObject.Disabled)
                            {
                                buttonControl.CreateMailboxVisible = true;
                            }

                            if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.ObjectType,
                                "group"))
                            {
                                buttonControl.GroupMailEnableVisible = true;
                            }
                            else
                            {
                                buttonControl.MailEnableVisible = true;
                            }

                            break;
                        }

                    case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED:
                        {
                            buttonControl.MailDisableVisible = true;
                            buttonControl.ExchangePropertiesVisible = true;
                            break;
                        }

                    case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED:
                        {
                            buttonControl.DeleteMailboxVisible = true;
                            buttonControl.MoveMailboxVisible = true;
                            buttonControl.ExchangePropertiesVisible = true;
                            break;
                        }
                }
            }

            // Configure runs only when ConfigurationParameters is an
            // ExchangeTaskOperationParametersElement.
            var exchangeTaskOperationParameters = View.ConfigurationParameters as ExchangeTaskOperationParametersElement;

            if (exchangeTaskOperationParameters != null)
            {
                buttonControl.Configure(exchangeTaskOperationParameters);
            }

            // HideNotAllowedTasks runs after the type-based flags and the configuration, and
            // IsAnyTaskVisible is read last. So the panel hides when these steps together leave no
            // task visible.
            buttonControl.HideNotAllowedTasks(infoExchange);

            if (!buttonControl.IsAnyTaskVisible)
            {
                View.Visible = false;
            }
        }

        private void ExchangeTasksRollupButton_TaskSelected(object sender, ExchangeTaskEventArgs args)
        {
            // These five tasks are handled on ExchangeTasks.aspx. The query carries the object
            // path, the task name and ReturnUrl set to the current raw URL. The properties,
            // create-mailbox and move-mailbox tasks also carry configProdiderData built from the
            // object type.
            if (args.Task == ExchangeTask.EditExchangeProperties
                || args.Task == ExchangeTask.CreateMailbox
                || args.Task == ExchangeTask.MoveMailbox
                || args.Task == ExchangeTask.MailEnable
                || args.Task == ExchangeTask.GroupMailEnable)
            {
                var queryParameters = new NameValueCollection();
                queryParameters.Add("path", View.TargetObject.Path.ToString());
                queryParameters.Add("exchangeTask", UrlBuilder.ConvertEnumToString(args.Task));

                if (args.Task == ExchangeTask.EditExchangeProperties ||
                    args.Task == ExchangeTask.CreateMailbox ||
                    args.Task == ExchangeTask.MoveMailbox)
                {
                    queryParameters.Add("configProdiderData",
                        OperationConfigurationElementProvider.CreateProviderDataForDirectoryObjectOperation(
                            View.TargetObject.ObjectType));
                }
                
                queryParameters.Add("ReturnUrl", View.Context.Request.RawUrl);

                var url = UrlBuilder.BuildUrl("~/ExchangeTasks.aspx", queryParameters);

                View.Context.Response.Redirect(url);
                return;
            }

            OperationResult operationResult;
            string newPath;

            // The directly run tasks need IAdmExchangeMailOps. If the cast fails or Ping throws,
            // the result is an unsupported-object error and the redirect keeps the current path.
            var ops = View.TargetObject.AdmObject as IAdmExchangeMailOps;
            if (ops != null)
            {
                try
                {
                    ops.Ping();
                }
                catch (Exception)
                {
                    ops = null;
                }
            }

            if (ops == null)
            {
                operationResult = new OperationResult(Strings.ErrorOperationNotSupportedByObj,
                    OperationResultType.Error);

                newPath = View.TargetObject.Path.ToString();
            }
            else if (args.Task == ExchangeTask.DeleteMailbox)
            {
                // Deleting a mailbox also needs IAdmExchangeMailboxOps. Without it, the same error
                // and the current path are used.
                var opsRemove = ops as IAdmExchangeMailboxOps;
                if (opsRemove == null)
                {
                    operationResult = new OperationResult(Strings.ErrorOperationNotSupportedByObj,
                        OperationResultType.Error);

                    newPath = View.TargetObject.Path.ToString();
                }
                else
                {
                    operationResult = AdsiHelper.DeleteMailbox(opsRemove, out newPath);
                }
            }
            else if (args.Task == ExchangeTask.MailDisable)
            {
                operationResult = AdsiHelper.MailDisable(ops, out newPath);
            }
            else if (args.Task == ExchangeTask.RemoveExchangeAttributes)
            {
                operationResult = AdsiHelper.RemoveExchangeAttributes(ops, out newPath);
            }
            else
            {
                // Any other task returns without showing a result or redirecting.
                return;
            }

            // Reached by every branch that assigned operationResult and newPath, including the
            // error branches.
            View.Page.DisplayResult(operationResult);
            RedirectToSamePageWithUpdatedPath(newPath);
        }
    }
}
