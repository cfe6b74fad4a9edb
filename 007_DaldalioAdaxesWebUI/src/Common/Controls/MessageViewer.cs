/*
 * Renders one Message as a single-row table: an expand/collapse toggle cell, an icon chosen by
 * message type, an optional source label and the HTML-encoded text. Inner messages are rendered
 * recursively by child MessageViewer instances placed in a panel, and a CollapsiblePanelExtender
 * links the toggle link and image to that panel. All appearance settings live in view state and
 * are copied into every child viewer. Child controls are built only in DataBind, so Message must
 * be set before DataBind is called; a null Message hides the control.
 */
using System;
using Daldalio.Adaxes.Web.Common;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    [AspNetHostingPermission(SecurityAction.LinkDemand,
        Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    public class MessageViewer : CompositeControl
    {
        /// <summary>
        /// Held in a plain field rather than view state, so it lasts only for the current request
        /// and must be set again before each DataBind.
        /// </summary>
        private Message message;
        private ViewStateAccessor viewStateAccessor;
        /// <summary>
        /// Assigned by CreateChangeStateCell only when the message has inner messages; DataBind
        /// reads their IDs for the extender in that same case only.
        /// </summary>
        private HyperLink changeStateLink;
        private Image stateImage;

        public Message Message
        {
            get { return message; }
            set { message = value; }
        }

        #region Properties

        /// <summary>
        /// Also used for any MessageType that CreateMessageTypeIconCell does not match explicitly.
        /// </summary>
        [UrlProperty]
        public string SuccessIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("SuccessIconUrl", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("SuccessIconUrl", value); }
        }

        [UrlProperty]
        public string WarningIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("WarningIconUrl", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("WarningIconUrl", value); }
        }

        [UrlProperty]
        public string ErrorIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("ErrorIconUrl", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("ErrorIconUrl", value); }
        }

        [UrlProperty]
        public string PendingIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("PendingIconUrl", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("PendingIconUrl", value); }
        }

        [UrlProperty]
        public string TriggeredOperationIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("TriggeredOperationIconUrl", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("TriggeredOperationIconUrl", value); }
        }

        /// <summary>
        /// Applied to the message type icon; Unit.Empty is the value given to the accessor when
        /// nothing is stored.
        /// </summary>
        public Unit MessageTypeIconWidth
        {
            get { return ViewStateAccessor.GetValue<Unit>("MessageTypeIconWidth", Unit.Empty); }
            set { ViewStateAccessor.SetValue<Unit>("MessageTypeIconWidth", value); }
        }

        public Unit MessageTypeIconHeight
        {
            get { return ViewStateAccessor.GetValue<Unit>("MessageTypeIconHeight", Unit.Empty); }
            set { ViewStateAccessor.SetValue<Unit>("MessageTypeIconHeight", value); }
        }

        /// <summary>
        /// Used both as the toggle image shown first and as the extender's collapsed image.
        /// </summary>
        [UrlProperty]
        public string CollapsedStateIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("CollapsedStateIconUrl", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("CollapsedStateIconUrl", value); }
        }

        [UrlProperty]
        public string ExpandedStateIconUrl
        {
            get { return ViewStateAccessor.GetValue<string>("ExpandedStateIconUrl", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("ExpandedStateIconUrl", value); }
        }

        /// <summary>
        /// Sizes both the toggle image and the spacer image, so rows with and without inner
        /// messages keep the same first column width.
        /// </summary>
        public Unit StateIconWidth
        {
            get { return ViewStateAccessor.GetValue<Unit>("StateIconWidth", Unit.Empty); }
            set { ViewStateAccessor.SetValue<Unit>("StateIconWidth", value); }
        }

        public Unit StateIconHeight
        {
            get { return ViewStateAccessor.GetValue<Unit>("StateIconHeight", Unit.Empty); }
            set { ViewStateAccessor.SetValue<Unit>("StateIconHeight", value); }
        }

        public string SourceCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("SourceCssClass", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("SourceCssClass", value); }
        }

        public string MessageCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("MessageCssClass", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("MessageCssClass", value); }
        }

        public string InnerMessagesPanelCssClass
        {
            get { return ViewStateAccessor.GetValue<string>("InnerMessagesPanelCssClass", String.Empty); }
            set { ViewStateAccessor.SetValue<string>("InnerMessagesPanelCssClass", value); }
        }

        /// <summary>
        /// Created on first use and wraps this control's ViewState, so every property above reads
        /// and writes view state through it.
        /// </summary>
        private ViewStateAccessor ViewStateAccessor
        {
            get
            {
                if (viewStateAccessor == null)
                {
                    viewStateAccessor = new ViewStateAccessor(ViewState);
                }

                return viewStateAccessor;
            }
        }

        #endregion Properties

        /// <summary>
        /// Calls base.DataBind first, then clears Controls so that repeated calls rebuild the tree
        /// instead of appending a second copy.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            Controls.Clear();

            if (Message == null)
            {
                Visible = false;
                return;
            }

            Table mainTable = new Table();
            mainTable.Width = new Unit(100, UnitType.Percentage);
            Controls.Add(mainTable);

            TableRow mainTableRow = new TableRow();
            mainTable.Rows.Add(mainTableRow);
            mainTableRow.VerticalAlign = VerticalAlign.Top;

            // CreateChangeStateCell must run before the extender block below, because it is what
            // assigns changeStateLink and stateImage.
            mainTableRow.Cells.Add(this.CreateChangeStateCell());
            mainTableRow.Cells.Add(this.CreateMessageTypeIconCell());

            // The source cell is added only for a non-empty Source; CreateMessageCell narrows its
            // own width to match.
            if (!String.IsNullOrEmpty(Message.Source))
            {
                mainTableRow.Cells.Add(this.CreateSourceCell());
            }

            mainTableRow.Cells.Add(this.CreateMessageCell());      

            if (Message.InnerMessages.Count > 0)
            {
                Panel innerMessagesPanel = new Panel();
                // The fixed IDs here and in CreateChangeStateCell stay distinct across nested
                // viewers because CompositeControl is a naming container.
                innerMessagesPanel.ID = "innerMessages";
                Controls.Add(innerMessagesPanel);
                innerMessagesPanel.CssClass = InnerMessagesPanelCssClass;

                foreach (Message messageItem in Message.InnerMessages)
                {
                    // Each child builds its own subtree in its DataBind, so recursion depth equals
                    // the nesting depth of the messages.
                    MessageViewer messageViewer = this.CreateViewerForInnerMessage(messageItem);
                    innerMessagesPanel.Controls.Add(messageViewer);
                    messageViewer.DataBind();
                }

                // The panel starts expanded; clicking the trigger link toggles the panel and
                // switches the image between the collapsed and expanded URLs.
                CollapsiblePanelExtender panelExtender = new CollapsiblePanelExtender();
                panelExtender.Collapsed = false;
                panelExtender.CollapsedImageUrl = CollapsedStateIconUrl;
                panelExtender.ExpandedImageUrl = ExpandedStateIconUrl;
                panelExtender.TriggerElementID = this.changeStateLink.ID;
                panelExtender.TargetControlID = innerMessagesPanel.ID;
                panelExtender.ImageElementID = this.stateImage.ID;

                Controls.Add(panelExtender);
            }
        }

        private TableCell CreateChangeStateCell()
        {
            TableCell changeStateCell = new TableCell();
            // The 1% widths of the fixed cells plus the message cell's width add up to the full
            // table width.
            changeStateCell.Width = new Unit(1, UnitType.Percentage);
            changeStateCell.Style.Add(HtmlTextWriterStyle.PaddingTop, "3px");

            if (Message.InnerMessages.Count == 0)
            {
                // A spacer sized like the toggle image keeps the icon column aligned with rows
                // that do have a toggle.
                Image emptyImage = new Image();
                emptyImage.Width = StateIconWidth;
                emptyImage.Height = StateIconHeight;
                emptyImage.ImageUrl = "~/Images/spacer.gif";
                emptyImage.BorderWidth = new Unit(0);
                
                changeStateCell.Controls.Add(emptyImage);
            }
            else
            {
                changeStateLink = new HyperLink();
                changeStateLink.ID = "changeStateLink";
                // A script URL that does nothing keeps the link clickable without navigating,
                // leaving the click to the client-side extender.
                changeStateLink.NavigateUrl = "javascript:{}";
                changeStateCell.Controls.Add(changeStateLink);

                stateImage = new Image();
                stateImage.ImageUrl = this.CollapsedStateIconUrl;
                stateImage.Width = this.StateIconWidth;
                stateImage.Height = this.StateIconHeight;
                stateImage.ID = "stateImage";
                changeStateLink.Controls.Add(stateImage);
            }
            return changeStateCell;
        }

        /// <summary>
        /// Maps MessageType to an icon URL: Error, Warning, ApprovalRequired and TriggeredOperation
        /// each have their own URL, and any other value, for example a success type, falls back to
        /// SuccessIconUrl.
        /// </summary>
        private TableCell CreateMessageTypeIconCell()
        {
            TableCell messageTypeIconCell = new TableCell();
            messageTypeIconCell.Width = new Unit(1, UnitType.Percentage);
            Image messageTypeImage = new Image();
            // Emits an empty alt attribute, since the icon carries no text of its own.
            messageTypeImage.GenerateEmptyAlternateText = true;
            messageTypeImage.Width = MessageTypeIconWidth;
            messageTypeImage.Height = MessageTypeIconHeight;

            if (Message.MessageType == MessageType.Error)
            {
                messageTypeImage.ImageUrl = ErrorIconUrl;
            }
            else if (Message.MessageType == MessageType.Warning)
            {
                messageTypeImage.ImageUrl = WarningIconUrl;
            }
            else if (Message.MessageType == MessageType.ApprovalRequired)
            {
                messageTypeImage.ImageUrl = PendingIconUrl;
            }
            else if (Message.MessageType == MessageType.TriggeredOperation)
            {
                messageTypeImage.ImageUrl = TriggeredOperationIconUrl;
            }
            else
            {
                messageTypeImage.ImageUrl = SuccessIconUrl;
            }

            messageTypeIconCell.Controls.Add(messageTypeImage);
            return messageTypeIconCell;
        }

        private TableCell CreateSourceCell()
        {
            TableCell sourceCell = new TableCell();
            sourceCell.Width = new Unit(1, UnitType.Percentage);
            sourceCell.Style.Add(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            Label sourceLabel = new Label();
            sourceLabel.CssClass = this.SourceCssClass;
            // Encoded because Label.Text is written out as raw HTML; a Source of "Server" renders
            // as "Server:".
            sourceLabel.Text = HttpUtility.HtmlEncode(Message.Source) + ":";
            sourceCell.Controls.Add(sourceLabel);

            return sourceCell;
        }

        private TableCell CreateMessageCell()
        {
            TableCell messageCell = new TableCell();

            // Width fills the rest of the row: toggle 1% + icon 1% + message 98% = 100%, or with a
            // source cell 1% + 1% + 1% + 97% = 100%.
            if (String.IsNullOrEmpty(Message.Source))
            {
                messageCell.Width = new Unit(98, UnitType.Percentage);
            }
            else
            {
                messageCell.Width = new Unit(97, UnitType.Percentage);
            }

            Label messageLabel = new Label();
            messageLabel.CssClass = this.MessageCssClass;
            messageLabel.Text = HttpUtility.HtmlEncode(Message.Text);
            messageCell.Controls.Add(messageLabel);

            return messageCell;
        }

        /// <summary>
        /// Copies every appearance property so nested messages look like their parent; a new
        /// property added to this class must also be copied here or children will use its default.
        /// </summary>
        private MessageViewer CreateViewerForInnerMessage(Message message)
        {
            return new MessageViewer
            {
                Message = message,

                ErrorIconUrl = this.ErrorIconUrl,
                WarningIconUrl = this.WarningIconUrl,
                PendingIconUrl = this.PendingIconUrl,
                SuccessIconUrl = this.SuccessIconUrl,
                TriggeredOperationIconUrl = this.TriggeredOperationIconUrl,
                MessageTypeIconWidth = this.MessageTypeIconWidth,
                MessageTypeIconHeight = this.MessageTypeIconHeight,
                
                CollapsedStateIconUrl = this.CollapsedStateIconUrl,
                ExpandedStateIconUrl = this.ExpandedStateIconUrl,
                StateIconWidth = this.StateIconWidth,
                StateIconHeight = this.StateIconHeight,

                SourceCssClass = this.SourceCssClass,
                MessageCssClass = this.MessageCssClass,
                InnerMessagesPanelCssClass = this.InnerMessagesPanelCssClass
            };
        }
    }
}
