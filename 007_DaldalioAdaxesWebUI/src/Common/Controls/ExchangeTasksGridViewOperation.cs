/*
 * Runs Exchange mailbox tasks on the selected rows of a directory grid view. It is driven by a
 * rollup button that lists the tasks. When the user picks a task, the button's event stores the
 * task and flags the operation for execution. CreateExecutor later turns that stored task into a
 * matching executor. UpdateVisibility hides the button when the grid's search scope has no domain
 * with Exchange support.
 */
using System;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using HttpContextImpl = Daldalio.Adaxes.Web.Common.HttpContextImpl;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class ExchangeTasksGridViewOperation : GridViewSelectedRowOperation
    {
        #region Override

        /// <summary>
        /// This name is passed to the inherited BuildScriptDescriptor as the client-side type.
        /// Because it is never null, a descriptor is always built.
        /// </summary>
        protected override string ScriptTypeName
        {
            get { return "Daldalio.Adaxes.RollupButtonOperation"; }
        }

        /// <summary>
        /// This must be called only after a task was picked, because selectedTask is set solely by
        /// RollupButton_TaskSelected. Each ExchangeTask value maps to one executor type. A value
        /// not listed here throws ArgumentOutOfRangeException.
        /// </summary>
        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
        {
            if (!selectedTask.HasValue)
            {
                throw new InvalidOperationException();
            }

            switch (selectedTask.Value)
            {
                case ExchangeTask.CreateMailbox:
                    return new CreateMailBoxOperationExecutor();
                case ExchangeTask.DeleteMailbox:
                    return new DeleteMailboxOperationExecutor();
                case ExchangeTask.MailEnable:
                    return new MailEnableOperationExecutor();
                case ExchangeTask.GroupMailEnable:
                    return new GroupMailEnableOperationExecutor();
                case ExchangeTask.MailDisable:
                    return new MailDisableOperationExecutor();
                case ExchangeTask.RemoveExchangeAttributes:
                    return new RemoveExchangeAttributesOperationExecutor();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The base CreateControl(Panel) sets ControlParentPanel before calling this method.
        /// Calling this method directly would leave that panel null at the first line.
        /// </summary>
        protected override Control CreateControl()
        {
            ControlParentPanel.CssClass = HtmlUtils.AddCssClass(ControlParentPanel.CssClass, "itemWithRollupButton");
            ExchangeTasksRollupButton rollupButton = new ExchangeTasksRollupButton();
            rollupButton.ID = ControlId;
            rollupButton.CssClass = "exchangeRollupButton rollupButton rollupButtonClose";
            rollupButton.OverCssClass = "rollupButtonClose";
            rollupButton.TaskSelected += RollupButton_TaskSelected;
            return rollupButton;
        }

        #endregion Override

        /// <summary>
        /// This method only ever sets Visible to false. When no rule below hides the button,
        /// whatever value Configure or a caller set stays. Neither an empty base path nor a
        /// non-LDAP base path changes visibility.
        /// </summary>
        public override void UpdateVisibility()
        {
            ISearchDirectoryInfo search = ParentGridView as ISearchDirectoryInfo;
            if (search == null)
            {
                Visible = false;
                return;
            }

            IHttpContext context = HttpContextImpl.GetCurrent(System.Web.HttpContext.Current);
            ManagedDomainCache domainCache = new ManagedDomainCache(context);

            if (search.SearchInAllDomains)
            {
                foreach (ManagedDomain domain in domainCache.GetDomains(false))
                {
                    if (domain.IsExchangeSupported)
                    {
                        // If no domain supports mail, the loop ends and the task is hidden below.
                        return;
                    }
                }
                Visible = false;
            }
            else if (String.IsNullOrEmpty(search.BaseObjectPath))
            {
                return;
            }
            else
            {
                // A FormatException from parsing the path is swallowed, so visibility is left
                // unchanged for a path that cannot be parsed.
                try
                {
                    AdsPath path = new AdsPath(search.BaseObjectPath);
                    if (AdsPathType.LdapObject != path.PathType)
                    {
                        return;
                    }

                    string objectDomain = AdsiHelper.GetObjectDomain(path);
                    if (String.IsNullOrEmpty(objectDomain))
                    {
                        Visible = false;
                        return;
                    }
                    // A domain the cache does not know raises InvalidDomainException, and that is
                    // treated the same as a domain without Exchange support.
                    try
                    {
                        ManagedDomain domain = domainCache.GetDomain(objectDomain);
                        if (!domain.IsExchangeSupported)
                        {
                            Visible = false;
                        }
                    }
                    catch (InvalidDomainException)
                    {
                        Visible = false;
                    }
                }
                catch (FormatException)
                {
                }
            }
            return;
        }

        /// <summary>
        /// MustBeExecuted and the task are stored before the event is raised. That way any
        /// CreateExecutor call made after the event already finds a task.
        /// </summary>
        void RollupButton_TaskSelected(object sender, ExchangeTaskEventArgs e)
        {
            MustBeExecuted = true;
            selectedTask = e.Task;
            OnSelectedForExecution(EventArgs.Empty);
        }

        /// <summary>
        /// This is null until the user picks a task. While it is null, CreateExecutor throws
        /// InvalidOperationException.
        /// </summary>
        ExchangeTask? selectedTask;

    }
}
