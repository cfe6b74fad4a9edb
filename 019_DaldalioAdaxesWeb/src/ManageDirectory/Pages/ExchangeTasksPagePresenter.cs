/*
 * Opens one Exchange task for the selected objects, chosen by the exchangeTask query parameter.
 * Each supported task has the view load its own control. Mailbox creation, mailbox moves and
 * property editing also copy the confirm query value to that control and give it parameters from a
 * configuration provider that is named per task and fed with the configProdiderData query value. A
 * missing task returns the user to the original page, and an unsupported task shows an error. An
 * ArgumentException during setup shows the error and then returns the user to the original page.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	internal class ExchangeTasksPagePresenter :
		MultipleDirectoryObjectPagePresenter<ExchangeTasksPagePresenter._IExchangeTasksPage>
	{
		internal interface _IExchangeTasksPage : IMultipleDirectoryObjectPage
		{
			void LoadCreateMailboxControl();
			void LoadMailEnableControl();
			void LoadGroupMailEnableControl();
			void LoadMoveMailboxControl();
			void LoadExchangePropertiesEditor();
		}

		public ExchangeTasksPagePresenter(_IExchangeTasksPage view) : base(view)
		{
		}

		protected override void InitView()
		{
			base.InitView();
			var taksConst = View.Context.Request.QueryString["exchangeTask"];
			if (String.IsNullOrEmpty(taksConst))
			{
				// With no task requested there is nothing to load, so the user goes straight back.
				RedirectToOriginalPage();
				return;
			}

			try
			{
				// If this conversion or any later step throws an ArgumentException, the catch
				// below reports it and redirects.
				var task = (ExchangeTask) UrlBuilder.ConvertStringToEnum(taksConst, typeof (ExchangeTask));
				if (task == ExchangeTask.CreateMailbox)
				{
					View.LoadCreateMailboxControl();
					// The cast reads View.MainControl right after the load call, so the load must
					// come first. The two other configured tasks follow the same order.
					var mailboxCreator = (IExchangeMailboxCreator) View.MainControl;
					mailboxCreator.Confirmation = View.Context.Request.QueryString["confirm"];
					var providerData = View.Context.Request.QueryString["configProdiderData"];
					var configProvider = ConfigurationElementProvider.CreateProvider(
						"CreateMailboxOperationProvider", providerData, View.Context);
					mailboxCreator.ConfigurationParameters = (CreateMailboxParametersElement) configProvider.GetElement();
				}
				else if (task == ExchangeTask.MailEnable)
				{
					// Mail-enabling a user or a group gets no confirmation value or provider
					// parameters here.
					View.LoadMailEnableControl();
				}
				else if (task == ExchangeTask.GroupMailEnable)
				{
					View.LoadGroupMailEnableControl();
				}
				else if (task == ExchangeTask.MoveMailbox)
				{
					View.LoadMoveMailboxControl();
					var moveMailboxControl = (IExchangeMoveMailboxControl) View.MainControl;
					moveMailboxControl.Confirmation = View.Context.Request.QueryString["confirm"];
					var providerData = View.Context.Request.QueryString["configProdiderData"];
					var configProvider = ConfigurationElementProvider.CreateProvider(
						"MoveMailboxOperationProvider", providerData, View.Context);
					moveMailboxControl.ConfigurationParameters = (MoveMailboxParametersElement) configProvider.GetElement();
				}
				else if (task == ExchangeTask.EditExchangeProperties)
				{
					View.LoadExchangePropertiesEditor();
					var exchangeAggregatePropertiesEditor = (IExchangeAggregatePropertiesEditor) View.MainControl;
					exchangeAggregatePropertiesEditor.Confirmation = View.Context.Request.QueryString["confirm"];
					var providerData = View.Context.Request.QueryString["configProdiderData"];
					var configProvider = ConfigurationElementProvider.CreateProvider(
						"EditExchangePropertiesOperationProvider", providerData, View.Context);
					exchangeAggregatePropertiesEditor.ConfigurationParameters =
						(ExchangePropertiesElement) configProvider.GetElement();
				}
				else
				{
					// An unrecognized value is reported by name with no redirect, so the user
					// stays on the page with the error.
					var message =
						String.Format(CultureInfo.CurrentCulture, Strings.OperationNotSupportedTemplate, task);
					var result = new OperationResult(message, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}
			}
			catch (ArgumentException exception)
			{
				var result = OperationResult.CreateErrorOperationResult(exception, null);
				View.Page.DisplayResult(result);
				RedirectToOriginalPage();
			}
		}
	}
}
