/*
 * Draws a split button as two child buttons. InitMainButton sets the main button's size and places
 * the 16-pixel arrow button right beside it. InitDropDownButton fills the arrow's menu with one
 * item per DropItemData. Each time the menu opens, every item's OpenningHandler runs first. The
 * constructor gives neither button a position or size, so InitMainButton has to be called before
 * the control is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.Base
{
    /// <summary>
    /// A split button: a main button and, beside it, a narrow arrow button that opens a menu of
    /// further actions.
    /// </summary>
    internal class BaseSplitButtonControl : UserControl
    {
        private const int ArrowWidth = 16;

        private readonly Button mainButton;
        private readonly Button dropDownButton;
        private readonly ContextMenuStrip dropDownMenu;

        public BaseSplitButtonControl()
        {
            this.mainButton = new Button { Name = "mainButton" };
            this.dropDownButton = new Button { Name = "dropDownButton", Text = "\u25BC", Width = ArrowWidth, Font = new Font(FontFamily.GenericSansSerif, 6f) };
            this.dropDownMenu = new ContextMenuStrip();
            this.dropDownMenu.Opening += this.DropDownMenu_Opening;
            // Opens the menu just below the arrow button, aligned with its left edge.
            this.dropDownButton.Click += (s, e) => this.dropDownMenu.Show(this.dropDownButton, new Point(0, this.dropDownButton.Height));

            this.Controls.Add(this.mainButton);
            this.Controls.Add(this.dropDownButton);
        }

        /// <summary>Sets the main button's text, size and click handler.</summary>
        internal void InitMainButton(string text, Size size, EventHandler clickHandler)
        {
            this.mainButton.Text = text;
            this.mainButton.Size = size;
            this.mainButton.Location = Point.Empty;
            // The arrow button starts where the main button ends. For example, a 75x23 main button
            // puts the arrow at x=75 and makes the whole control 91x23.
            this.dropDownButton.Location = new Point(size.Width, 0);
            this.dropDownButton.Height = size.Height;
            if (clickHandler != null)
            {
                // The handler is added again on each call, and any handlers added earlier stay
                // attached.
                this.mainButton.Click += clickHandler;
            }
            this.Size = new Size(size.Width + ArrowWidth, size.Height);
        }

        /// <summary>Fills the menu that the arrow button opens.</summary>
        internal void InitDropDownButton(DropItemData[] items)
        {
            // Clearing first makes a second call replace the menu rather than add to it.
            this.dropDownMenu.Items.Clear();
            foreach (var data in items)
            {
                // The Tag links the menu item back to its data so DropDownMenu_Opening can find
                // its handler.
                var item = new ToolStripMenuItem(data.Text) { Tag = data };
                if (data.ClickHandler != null)
                {
                    item.Click += data.ClickHandler;
                }
                this.dropDownMenu.Items.Add(item);
            }
        }

        private void DropDownMenu_Opening(object sender, CancelEventArgs e)
        {
            foreach (ToolStripItem item in this.dropDownMenu.Items)
            {
                var data = item.Tag as DropItemData;
                // Every handler receives the same CancelEventArgs. Any one of them can cancel the
                // menu, and items without a handler are skipped.
                if (data != null && data.OpenningHandler != null)
                {
                    data.OpenningHandler(item, e);
                }
            }
        }
    }
}
