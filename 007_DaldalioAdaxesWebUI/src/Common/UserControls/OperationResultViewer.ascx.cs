/*
 * Shows the outcome of a single operation or of a batch of operations, stored in session state so
 * it can outlive a redirect. Results are read from session and turned into controls during init,
 * and again whenever a page assigns one through a property setter. After rendering, both session
 * entries are cleared unless the response is redirecting, so a result stored before a redirect is
 * shown once on the next page. The client-side component gets the CSS classes and icon URLs for
 * each result type through the script descriptor. A nested type maps each result type to its
 * icons, CSS class and alt-text key.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Text;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Resources;
using Image = System.Web.UI.WebControls.Image;
using Panel = System.Web.UI.WebControls.Panel;
using Repeater = System.Web.UI.WebControls.Repeater;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/OperationResultViewer.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.OperationResultViewer")]
	[RequiredScript(typeof(CommonScripts))]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public partial class OperationResultViewer : ScriptUserControlBase
	{
		/// <summary>
		/// Session keys for the two result kinds. Each setter nulls the other key, so after any
		/// assignment at most one of them holds a value.
		/// </summary>
		private const string keyOperationResult = "OperationResultViewer.OperationResult";
		private const string keyBatchOperationResult = "OperationResultViewer.BatchOperationResult";
		private const string defaultCssClass = "operationResultPane";

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Picks up results stored in session on an earlier request, for example just before a
			// redirect.
			ProcessOperationResults();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);

			// While redirecting, the stored result is kept so the target page can display it.
			// Otherwise it is removed, so a refresh does not show it again.
			if (!this.Context.Response.IsRequestBeingRedirected)
			{
				ResetOperationResults();
			}
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			// The default class is appended after the base classes, so the base styling comes
			// first in the class list.
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override void BuildScriptDescriptor(System.Web.UI.ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// The client component receives the same per-type CSS classes and big icons that the
			// server side uses, so it can build result panes itself. ResolveUrl turns the
			// app-relative image paths into URLs the browser can use.
			descriptor.AddProperty("successCssClass", 
				OperationResultTypeInfo.GetInfo(OperationResultType.Success).CssClass);
			descriptor.AddProperty("errorCssClass",
				OperationResultTypeInfo.GetInfo(OperationResultType.Error).CssClass);
			descriptor.AddProperty("warningCssClass",
				OperationResultTypeInfo.GetInfo(OperationResultType.Warning).CssClass);
			descriptor.AddProperty("pendingCssClass",
				OperationResultTypeInfo.GetInfo(OperationResultType.Pending).CssClass);

			descriptor.AddProperty("successIconUrl",
				ResolveUrl(CommonImages.BuildMessageTypeIconUrl(OperationResultTypeInfo.GetInfo(OperationResultType.Success).BigIcon)));
			descriptor.AddProperty("errorIconUrl",
				ResolveUrl(CommonImages.BuildMessageTypeIconUrl(OperationResultTypeInfo.GetInfo(OperationResultType.Error).BigIcon)));
			descriptor.AddProperty("warningIconUrl",
				ResolveUrl(CommonImages.BuildMessageTypeIconUrl(OperationResultTypeInfo.GetInfo(OperationResultType.Warning).BigIcon)));
			descriptor.AddProperty("pendingIconUrl",
				ResolveUrl(CommonImages.BuildMessageTypeIconUrl(OperationResultTypeInfo.GetInfo(OperationResultType.Pending).BigIcon)));

			// Small icons for individual messages, picked by file name. The error, warning and
			// pending names match the small icons defined in the nested type info.
			descriptor.AddProperty("errorMessageIconUrl", ResolveUrl(CommonImages.BuildMessageTypeIconUrl("error.small.png")));
			descriptor.AddProperty("warningMessageIconUrl", ResolveUrl(CommonImages.BuildMessageTypeIconUrl("warning.small.png")));
			descriptor.AddProperty("pendingMessageIconUrl", ResolveUrl(CommonImages.BuildMessageTypeIconUrl("pending.small.png")));
			descriptor.AddProperty("triggeredMessageIconUrl", ResolveUrl(CommonImages.BuildMessageTypeIconUrl("triggered.small.png")));
			descriptor.AddProperty("infoMessageIconUrl", ResolveUrl(CommonImages.BuildMessageTypeIconUrl("info.small.png")));

			// Expand and collapse images plus a spacer image, passed to the client script as
			// resolved URLs.
			descriptor.AddProperty("plusIcon", ResolveUrl(CommonImages.BuildImageUrl("plus.png")));
			descriptor.AddProperty("minusIcon", ResolveUrl(CommonImages.BuildImageUrl("minus.png")));
			descriptor.AddProperty("spacerUrl", ResolveUrl(CommonImages.BuildImageUrl("spacer.gif")));
		}

		/// <summary>
		/// Returns null when nothing is stored. Setting a value drops any batch result, collapses
		/// the details and rebuilds the controls at once. This lets a page assign a result after
		/// init and still have it rendered.
		/// </summary>
		public OperationResult OperationResult
		{
			get
			{
				return (OperationResult)Session[keyOperationResult];
			}
			set
			{
				Session[keyBatchOperationResult] = null;
				Session[keyOperationResult] = value;

				CPanelEx.Collapsed = true;
				ProcessOperationResults();
			}
		}

		/// <summary>
		/// Mirror of OperationResult. Setting a batch result removes any single result, collapses
		/// the details and rebuilds the controls immediately.
		/// </summary>
		public BatchOperationResult BatchOperationResult
		{
			get
			{
				return (BatchOperationResult)Session[keyBatchOperationResult];
			}
			set
			{
				Session[keyOperationResult] = null;
				Session[keyBatchOperationResult] = value;

				CPanelEx.Collapsed = true;
				ProcessOperationResults();
			}
		}

		/// <summary>
		/// Decides whether the details of a successful run start collapsed. For an authenticated
		/// user, a value saved in their settings wins. Any exception while loading the settings
		/// yields false, so the log is shown. In every other case, including a user with no saved
		/// value, the web configuration default applies.
		/// </summary>
		private bool DoNotShowExecutionLogForSucceededOperation
		{
			get
			{
				IHttpContext context = HttpContextImpl.GetCurrent(this.Context);
				if (context.CurrentUser.IsAuthenticated)
				{
					try
					{
						AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
						UserUISettings settings = userInfo.LoadUserSettings(context);
						if (settings.DoNotShowExecutionLogForSucceededOperation.HasValue)
						{
							return settings.DoNotShowExecutionLogForSucceededOperation.Value;
						}
					}
					catch (Exception)
					{
						return false;
					}
				}

				return WebInterfaceSection.ReadOnlyInstance.DoNotShowExecutionLogForSucceededOperation;
			}
		}

		/// <summary>
		/// Static, so it can be called without a control instance. It relies on
		/// HttpContext.Current, so it only works inside a request that has session state.
		/// </summary>
		public static void ResetOperationResults()
		{
			HttpContext.Current.Session.Remove(keyOperationResult);
			HttpContext.Current.Session.Remove(keyBatchOperationResult);
		}

		private void InitHeaderIcon(OperationResultTypeInfo operationTypeInfo)
		{
			HIcon.ImageUrl = CommonImages.BuildMessageTypeIconUrl(operationTypeInfo.BigIcon);
			// Alt text is looked up in this control's local resources, using the key of the type
			// info.
			HIcon.AlternateText = (string)GetLocalResourceObject(operationTypeInfo.AltTextKey);
		}

		private void ProcessOperationResults()
		{
			// Clearing both repeaters first stops a second call (init followed by a setter) from
			// leaving stale items behind.
			OperationsRepeater.Controls.Clear();
			MessagesRepeater.Controls.Clear();

			if (this.OperationResult == null && this.BatchOperationResult == null)
			{
				// With no result stored, the control is hidden with display:none rather than
				// removed, so its markup still renders. The error icon is set as a default.
				this.Style[HtmlTextWriterStyle.Display] = "none";
				InitHeaderIcon(OperationResultTypeInfo.GetInfo(OperationResultType.Error));
			}
			else
			{
				this.Style[HtmlTextWriterStyle.Display] = "";

				// A single result is checked before a batch result. This only matters if both
				// session entries are filled by something other than these setters.
				if (this.OperationResult != null)
				{
					ShowOperationResultPanel();
				}
				else if (this.BatchOperationResult != null)
				{
					ShowBatchResultPanel();
				}
			}
		}

		/// <summary>
		/// Builds the pane for a single operation. The details link and panel are hidden when there
		/// are no inner messages. Otherwise the details are expanded on an error result or when any
		/// error or warning message exists. Example: a success result with two info messages
		/// expands the details only if the user preference resolves to false.
		/// </summary>
		private void ShowOperationResultPanel()
		{
			OperationResult operationResult = this.OperationResult;
			OperationResultTypeInfo typeInfo = OperationResultTypeInfo.GetInfo(operationResult.ResultType);

			MainPanel.CssClass = typeInfo.CssClass + " pane";

			int errorMessagesCount = operationResult.InnerMessages.CalculateMessageCount(MessageType.Error);
			int warningMessagesCount = operationResult.InnerMessages.CalculateMessageCount(MessageType.Warning);
			if (operationResult.InnerMessages.Count == 0)
			{
				DetailsLink.Style.Add(HtmlTextWriterStyle.Display, "none");
				DetailsPanel.Style.Add(HtmlTextWriterStyle.Display, "none");
				CPanelEx.Collapsed = true;
			}
			else
			{
				if (operationResult.ResultType == OperationResultType.Error ||
					errorMessagesCount + warningMessagesCount > 0)
				{
					CPanelEx.Collapsed = false;
				}
				else
				{
					CPanelEx.Collapsed = DoNotShowExecutionLogForSucceededOperation;
				}

				MessagesRepeater.DataSource = operationResult.InnerMessages;
				MessagesRepeater.DataBind();
			}

			InitHeaderIcon(typeInfo);
			// The message is written as is only when the result flags it as containing HTML.
			// Otherwise it is HTML-encoded before going into the label.
			if (operationResult.ResultMessageContainsSafeHtml)
			{
				MessageLabel.Text = operationResult.ResultMessage;
			}
			else
			{
				MessageLabel.Text = HttpUtility.HtmlEncode(operationResult.ResultMessage);
			}

			if (operationResult.HelpArticle != null)
			{
				HelpInfoPanel.Visible = true;

				// Fills the shared template with the article URI and title to make the help hint.
				HelpInfoLabel.Text = string.Format(CultureInfo.CurrentCulture,
					Strings.SeeForDetailsTemplate,
					operationResult.HelpArticle.Uri,
					operationResult.HelpArticle.Title);
			}

			// Pending results get an extra explanatory text from local resources.
			if (operationResult.ResultType == OperationResultType.Pending)
			{
				AdditionalInfoPanel.Visible = true;

				AdditionalInfoLabel.Text = (string)GetLocalResourceObject("PendingOperationDetails");
			}
		}

		/// <summary>
		/// Builds the pane for a batch result. The batch message is always HTML-encoded. The
		/// expand-or-collapse decision uses the batch's own error and warning totals rather than
		/// counting inner messages.
		/// </summary>
		private void ShowBatchResultPanel()
		{
			BatchOperationResult batchOperationResult = this.BatchOperationResult;
			OperationResultTypeInfo typeInfo = OperationResultTypeInfo.GetInfo(batchOperationResult.ResultType);

			MainPanel.CssClass = typeInfo.CssClass + " pane";
			InitHeaderIcon(typeInfo);
			MessageLabel.Text = HttpUtility.HtmlEncode(batchOperationResult.Result);

			if (batchOperationResult.ResultType == OperationResultType.Pending)
			{
				AdditionalInfoPanel.Visible = true;

				AdditionalInfoLabel.Text = (string)GetLocalResourceObject("PendingOperationsDetails");
			}

			if (batchOperationResult.ResultType == OperationResultType.Error ||
				(batchOperationResult.ErrorMessageCount + batchOperationResult.WarningMessageCount) > 0)
			{
				CPanelEx.Collapsed = false;
			}
			else
			{
				CPanelEx.Collapsed = DoNotShowExecutionLogForSucceededOperation;
			}

			OperationsRepeater.ItemDataBound += OperationsRepeater_ItemDataBound;
			OperationsRepeater.DataSource = batchOperationResult.Operations;
			OperationsRepeater.DataBind();
		}

		/// <summary>
		/// Runs for each bound operation of the batch. It sets that row's small status icon and alt
		/// text. The row's messages panel is shown and its nested repeater bound only when the
		/// operation has inner messages.
		/// </summary>
		private void OperationsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			OperationResult currentOperation = (OperationResult)e.Item.DataItem;
			OperationResultTypeInfo typeInfo = OperationResultTypeInfo.GetInfo(currentOperation.ResultType);
			Image operationIcon = (Image)e.Item.FindControl("OperationResultIcon");
			operationIcon.ImageUrl = CommonImages.BuildMessageTypeIconUrl(typeInfo.SmallIcon);
			operationIcon.AlternateText = (string)GetLocalResourceObject(typeInfo.AltTextKey);

			Panel messagesPanel = (Panel)e.Item.FindControl("MessagesPanel");
			if (currentOperation.InnerMessages.Count == 0)
			{
				messagesPanel.Visible = false;
			}
			else
			{
				messagesPanel.Visible = true;

				Repeater subMessagesRepeater = (Repeater)e.Item.FindControl("SubMessagesRepeater");
				subMessagesRepeater.DataSource = currentOperation.InnerMessages;
				subMessagesRepeater.DataBind();
			}
		}

		/// <summary>
		/// Immutable presentation data for one result type. Exactly four shared instances exist,
		/// one each for success, error, pending and warning.
		/// </summary>
		private class OperationResultTypeInfo
		{
			private string smallIcon;
			private string bigIcon;
			private string cssClass;
			private string altTextKey;

			private OperationResultTypeInfo(string smallIcon, string bigIcon, string cssClass, string altTextKey)
			{
				this.smallIcon = smallIcon;
				this.bigIcon = bigIcon;
				this.cssClass = cssClass;
				this.altTextKey = altTextKey;
			}

			public string SmallIcon
			{
				get { return smallIcon; }
			}

			public string BigIcon
			{
				get { return bigIcon; }
			}

			public string CssClass
			{
				get { return cssClass; }
			}

			public string AltTextKey
			{
				get { return altTextKey; }
			}

			public static OperationResultTypeInfo GetInfo(OperationResultType resultType)
			{
				switch (resultType)
				{
					case OperationResultType.Error:
						return errorInfo;
					case OperationResultType.Pending:
						return pendingInfo;
					case OperationResultType.Warning:
						return warningInfo;
				}

				// Success and any other unlisted result type fall through to the success info.
				return successInfo;
			}

			/// <summary>
			/// These static fields are initialized before any static member runs, so GetInfo never
			/// sees them as null even though they are declared after it.
			/// </summary>
			private static OperationResultTypeInfo successInfo = new OperationResultTypeInfo(
				"success.small.png", "success.big.png",
				"successMessage", "Success");
			private static OperationResultTypeInfo errorInfo = new OperationResultTypeInfo(
				"error.small.png", "error.big.png",
				"errorMessage", "Error");
			private static OperationResultTypeInfo pendingInfo = new OperationResultTypeInfo(
				"pending.small.png", "pending.big.png",
				"pendingMessage", "Pending");
			private static OperationResultTypeInfo warningInfo = new OperationResultTypeInfo(
				"warning.small.png", "warning.big.png",
				"warningMessage", "Warning");
		}
	}
}
