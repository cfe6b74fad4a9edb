/*
 * Shows an error message beside a large error icon inside a panel. The child layout is built on
 * demand, and the ErrorMessage property forces that build, so the text can be read or set at any
 * point in the life cycle. The panel's own CSS class list gains pane and errorMessagePnl.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    ////////////////////////////////////////////////////////////////////////////////
    // ErrorMessagePanel class

    /// <summary>
    /// Displays the panel with error message and image on the left side.
    /// </summary>
    public class ErrorMessagePanel : Panel, IErrorMessagePanel
    {
        private const string DefaultCssClass = "errorMessagePnl";

        /// <summary>
        /// Child class names are derived from the default class: errorMessagePnl-table,
        /// errorMessagePnl-iconCell, errorMessagePnl-messagePnl and errorMessagePnl-messageLbl.
        /// </summary>
        private const string ErrorMessageTableCssClass = DefaultCssClass + "-table";

        private const string IconCellCssClass = DefaultCssClass + "-iconCell";
        private const string ErrorMessagePanelCssClass = DefaultCssClass + "-messagePnl";
        private const string ErrorMessageLabelCssClass = DefaultCssClass + "-messageLbl";

        /// <summary>
        /// Assigned only in CreateChildControls; every access goes through EnsureChildControls
        /// first, so it is never read before it exists.
        /// </summary>
        private Label messageLabel;

        public string ErrorMessage
        {
            get
            {
                EnsureChildControls();
                return messageLabel.Text;
            }
            set
            {
                EnsureChildControls();
                // Setting the text before rendering still builds the children first, so the value
                // lands on the label created there.
                messageLabel.Text = value;
            }
        }

        protected override void CreateChildControls()
        {
            // Builds an inner panel holding a table with one row. The row has an icon cell with
            // error.big.png and a message cell with the label.
            Panel errorMessagePanel = new Panel();
            Controls.Add(errorMessagePanel);
            errorMessagePanel.CssClass = ErrorMessagePanelCssClass;

            Table errorMessageTable = new Table();
            errorMessagePanel.Controls.Add(errorMessageTable);
            errorMessageTable.CssClass = ErrorMessageTableCssClass;

            TableRow topRow = new TableRow();
            errorMessageTable.Rows.Add(topRow);

            TableCell imageCell = new TableCell();
            topRow.Cells.Add(imageCell);
            imageCell.CssClass = IconCellCssClass;

            Image errorIconImage = new Image();
            errorIconImage.ImageUrl = CommonImages.BuildMessageTypeIconUrl("error.big.png");
            imageCell.Controls.Add(errorIconImage);

            TableCell messageCell = new TableCell();
            topRow.Cells.Add(messageCell);

            messageLabel = new Label();
            messageCell.Controls.Add(messageLabel);
            messageLabel.CssClass = ErrorMessageLabelCssClass;
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            // The base classes come first; pane and the default class are appended after them.
            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, "pane");
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        /// <summary>
        /// These explicit IControl events forward to the control's own Init, Load and PreRender
        /// events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }
    }
}
