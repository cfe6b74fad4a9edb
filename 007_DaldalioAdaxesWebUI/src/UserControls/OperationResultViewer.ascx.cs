/*
 * Shows the outcome of a single operation or a batch of operations stored in session state, then
 * clears it so each result is shown once. The setters store a result and collapse the details
 * panel. During pre-render the control is hidden when nothing is stored; otherwise the header,
 * message, help link and triggered-operations summary are filled from the stored result, and the
 * message and per-operation repeaters are bound. The nested OperationResultTypeInfo maps each
 * result type to icons, a CSS class and an alt-text resource key, and BuildScriptDescriptor passes
 * the error style and icon to the client script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Text;
using System.Resources;
using System.Security.Permissions;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	[ClientScriptComponentType("Daldalio.Adaxes.OperationResultViewerControl"),
	RequiredScript(typeof(CommonScripts)),
	ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/OperationResultViewerControl.js"),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]

	public class OperationResultViewer : ScriptUserControlBase
	{
		#region OperationResultTypeInfo

		/// <summary>
		/// Fixed presentation settings per result type; the constructor is private, so only the
		/// four static instances below exist.
		/// </summary>
		private class OperationResultTypeInfo
		{
			private string smallIcon;
			private string bigIcon;
			private string cssClass;
			private string altTextKey;
			
			OperationResultTypeInfo(string smallIcon, string bigIcon, string cssClass, string altTextKey)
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


			#region OperationResultTypeInfo instances

			private static OperationResultTypeInfo successInfo = new OperationResultTypeInfo("info.small.png", "success.big.png", "successMessage", "Success");
			private static OperationResultTypeInfo errorInfo = new OperationResultTypeInfo("error.small.png", "error.big.png", "errorMessage", "Error");
			private static OperationResultTypeInfo pendingInfo = new OperationResultTypeInfo("pending.small.png", "pending.big.png", "pendingMessage", "Pending");
			private static OperationResultTypeInfo warningInfo = new OperationResultTypeInfo("warning.small.png", "warning.big.png", "warningMessage", "Warning");

			/// <summary>
			/// Error, Pending and Warning get their own entries; Success and any other value fall
			/// to the success entry.
			/// </summary>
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
					default:
						return successInfo;
				}
			}
			#endregion
		}

		#endregion

		/// <summary>
		/// Session keys; values stored under them persist across requests, including a redirect,
		/// until ResetOperationResults removes them.
		/// </summary>
		private const string keyOperationResult = "OperationResultViewer.OperationResult";
		private const string keyBatchOperationResult = "OperationResultViewer.BatchOperationResult";

		/// <summary>
		/// Base images folder, read from the markup value of HIcon.ImageUrl in InitHeaderIcon
		/// before that URL is rewritten.
		/// </summary>
		private string imagesDir;

		protected Panel MainPanel;
		protected CollapsiblePanelExtender CPanelEx;
		protected Panel HeaderPanel;
		protected Image HIcon;
		protected Label MessageLabel;
		protected Panel HelpInfoPanel;
		protected Label HelpInfoLabel;
		protected Panel AdditionalInfoPanel;
		protected Label ErrorWarningLabel;
		protected HyperLink DetailsLink;
		protected Panel DetailsPanel;
		protected Repeater MessagesRepeater;
		protected Repeater OperationsRepeater;

		public OperationResult OperationResult
		{
			// Returns null when nothing is stored under the key.
			get { return (OperationResult) Session[keyOperationResult];}
			set 
			{ 
				Session[keyOperationResult] = value;
				// Starts collapsed; ShowOperationResultPanel later expands it when there are
				// messages.
				CPanelEx.Collapsed = true;
			}
		}

		public BatchOperationResult BatchOperationResult
		{
			get { return (BatchOperationResult) Session[keyBatchOperationResult];}
			set 
			{ 
				Session[keyBatchOperationResult] = value;
				CPanelEx.Collapsed = true;
			}
		}

		/// <summary>
		/// Static so other controls can clear pending results before navigating away; it needs a
		/// current HTTP context with session state.
		/// </summary>
		public static void ResetOperationResults()
		{
			HttpContext.Current.Session.Remove(keyOperationResult);
			HttpContext.Current.Session.Remove(keyBatchOperationResult);
		}

		protected override void BuildScriptDescriptor(System.Web.UI.ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			// Always sends the error entry, whatever the displayed result type. imagesDir is
			// assigned only in InitHeaderIcon, which every branch of ProcessOperationResults calls
			// during pre-render, so that must run before this descriptor is built.
			descriptor.AddProperty("errorCssClass", OperationResultTypeInfo.GetInfo(OperationResultType.Error).CssClass);
			descriptor.AddProperty("errorIconUrl", ResolveUrl(VirtualPathUtility.Combine(
				imagesDir, OperationResultTypeInfo.GetInfo(OperationResultType.Error).BigIcon))
				);
		}

		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);

			CssClass = "operationResult";
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			ProcessOperationResults();
		}

		private void InitHeaderIcon(OperationResultTypeInfo operationTypeInfo)
		{
			// The markup URL serves as the folder; for example, a folder "~/Images/" with the
			// error entry gives "~/Images/error.big.png".
			imagesDir = HIcon.ImageUrl;
			HIcon.ImageUrl = VirtualPathUtility.Combine(imagesDir, operationTypeInfo.BigIcon);
			HIcon.AlternateText = (string)GetLocalResourceObject(operationTypeInfo.AltTextKey);
		}

		private void ProcessOperationResults()
		{
			// With neither result stored, the control is hidden through a display:none style
			// rather than Visible=false, so its markup is still rendered.
			if (OperationResult == null && BatchOperationResult == null)
			{
				//hide control
				Style[HtmlTextWriterStyle.Display] = "none";
				
				// this is need to init client side script even if there are no operation results.
				InitHeaderIcon(OperationResultTypeInfo.GetInfo(OperationResultType.Error));
				return;
			}
			// When both results are stored, both panels are filled in one request, and the batch
			// panel's CSS class, icon and message text overwrite the single result's.
			if (OperationResult != null)
			{
				ShowOperationResultPanel();
			}
			if (BatchOperationResult != null)
			{
				ShowBatchResultPanel();
			}
			// Removing here makes each stored result display once; a later request without a new
			// result hides the control.
			ResetOperationResults();
		}

		private void ShowOperationResultPanel()
		{
			OperationResult operation = OperationResult;
			OperationResultTypeInfo operationTypeInfo = OperationResultTypeInfo.GetInfo(operation.ResultType);

			MainPanel.CssClass = operationTypeInfo.CssClass;

			// With no messages there is nothing to expand, so the collapsible extender, details
			// link and details panel are turned off.
			if (operation.Messages.Count == 0)
			{
				CPanelEx.Enabled = false;
				DetailsLink.Visible = false;
				DetailsPanel.Visible = false;
				CPanelEx.Collapsed = true;
			}
			else
			{
				CPanelEx.Collapsed = false;
				MessagesRepeater.DataSource = operation.Messages;
				MessagesRepeater.DataBind();
			}

			InitHeaderIcon(operationTypeInfo);
			// Encoded because a Label writes its Text to the page as is.
			MessageLabel.Text = HttpUtility.HtmlEncode(operation.Result);
			
			if (operation.HelpArticle != null)
			{
				HelpInfoPanel.Visible = true;
				HelpInfoLabel.Text = string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					Resources.Strings.SeeForDetailsTemplate, operation.HelpArticle.Uri,
					operation.HelpArticle.Title);
			}
			
			InitAdditionalOperationsPanel(operation.TriggeredOperationCount, operation.ErrorCount, operation.WarningCount);
		}

		private void ShowBatchResultPanel()
		{
			BatchOperationResult batchOperation = BatchOperationResult;
			OperationResultTypeInfo operationTypeInfo = OperationResultTypeInfo.GetInfo(batchOperation.ResultType);

			MainPanel.CssClass = operationTypeInfo.CssClass;
			InitHeaderIcon(operationTypeInfo);

			MessageLabel.Text = HttpUtility.HtmlEncode(batchOperation.Result);

			InitAdditionalOperationsPanel(
				batchOperation.TriggeredOperationMessageCount,
				batchOperation.ErrorMessageCount,
				batchOperation.WarningMessageCount);

			// Batch results always open expanded, unlike single results, whose state depends on
			// the message count.
			CPanelEx.Collapsed = false;

			// The handler sets each row's icon and nested messages as the repeater binds.
			OperationsRepeater.ItemDataBound += OperationsRepeater_ItemDataBound;
			OperationsRepeater.DataSource = batchOperation.Operations;
			OperationsRepeater.DataBind();
		}

		private void InitAdditionalOperationsPanel(int triggeredOperationCount, int errorCount, int warningCount)
		{
			// The summary appears only when other operations were triggered. For example, 3
			// triggered with 2 errors and 1 warning builds " (" + SomeErrorsTemplate formatted
			// with 2 + ", " + OneWarning + ")". With 0 triggered, the panel is hidden whatever the
			// counts.
			if (triggeredOperationCount > 0)
			{
				AdditionalInfoPanel.Visible = true;
				if (errorCount > 0 || warningCount > 0)
				{
					ErrorWarningLabel.Visible = true;
					StringBuilder prop = new StringBuilder();
					prop.Append(" (");
					if (errorCount > 0)
					{
						prop.Append(GetOneOrManyObjectString(errorCount, "OneError", "SomeErrorsTemplate"));
					}
					if (errorCount > 0 && warningCount > 0)
					{
						prop.Append(", ");
					}
					if (warningCount > 0)
					{
						prop.Append(GetOneOrManyObjectString(warningCount, "OneWarning", "SomeWarningsTemplate"));
					}
					prop.Append(")");
					ErrorWarningLabel.Text = prop.ToString();
				}
				else
				{
					ErrorWarningLabel.Visible = false;
				}
			}
			else
			{
				AdditionalInfoPanel.Visible = false;
			}
		}

		private string GetOneOrManyObjectString(int objectCount, string oneKey, string manyKey)
		{
			// Exactly 1 uses the fixed singular text; any other count is passed as the format
			// argument of the plural template, and the callers pass only positive counts.
			if (objectCount == 1)
			{
				return (string)GetLocalResourceObject(oneKey);
			}
			else
			{
				return string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					(string)GetLocalResourceObject(manyKey), objectCount);
			}
		}

		private void OperationsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			OperationResult operationItem = (OperationResult)e.Item.DataItem;
			OperationResultTypeInfo operationTypeInfo = OperationResultTypeInfo.GetInfo(operationItem.ResultType);

			Image operationResultIcon = (Image)e.Item.FindControl("OperationResultIcon");
			// The icon URL from the item template acts as the folder, and each row joins it with
			// the small icon name of its own result type.
			operationResultIcon.ImageUrl = VirtualPathUtility.Combine(
				operationResultIcon.ImageUrl, operationTypeInfo.SmallIcon);
			operationResultIcon.AlternateText = (string)GetLocalResourceObject(operationTypeInfo.AltTextKey);

			Panel messagesPanel = (Panel)e.Item.FindControl("MessagesPanel");
			// Rows without messages hide their messages panel; otherwise the nested
			// SubMessagesRepeater is bound to that operation's messages.
			if (operationItem.Messages.Count == 0)
			{
				messagesPanel.Visible = false;
			}
			else
			{
				messagesPanel.Visible = true;
				Repeater subMessagesRepeater = (Repeater)e.Item.FindControl("SubMessagesRepeater");
				subMessagesRepeater.DataSource = operationItem.Messages;
				subMessagesRepeater.DataBind();
			}
		}
	}
}
