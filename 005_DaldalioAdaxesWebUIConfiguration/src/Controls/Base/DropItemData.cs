using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.Base
{
    /// <summary>
    /// One item of the drop-down menu of a <see cref="BaseSplitButtonControl"/>: its text, what a
    /// click does, and what runs before the menu opens (it may disable the item or cancel the menu).
    /// </summary>
    internal class DropItemData
    {
        public string Text { get; set; }

        public EventHandler ClickHandler { get; set; }

        public Action<ToolStripItem, CancelEventArgs> OpenningHandler { get; set; }
    }
}
