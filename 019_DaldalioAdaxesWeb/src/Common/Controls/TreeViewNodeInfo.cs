/*
 * Holds the display data for one tree view node: text, icons, tooltip, flags, expansion and
 * selection state, plus the node's own list of child nodes. Text must be non-empty, both when the
 * node is constructed and whenever Text is set later. Every other value may be null or left at its
 * default. CloneWithoutSubnodes copies the node's own settings into a fresh node whose child list
 * is empty.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class TreeViewNodeInfo
    {
        public TreeViewNodeInfo(string text, string icon)
        {
            // With this check and the same check in the Text setter, Text can never be null or
            // empty at any point in the node's lifetime.
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(text, "text");

            this.text = text;
            this.icon = icon;
        }

        private bool addFakeNode;
        public bool AddFakeNode
        {
            get { return addFakeNode; }
            set { addFakeNode = value; }
        }

        private bool expanded;
        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }

        private string extraInfo;
        public string ExtraInfo
        {
            get { return extraInfo; }
            set { extraInfo = value; }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        private string iconBusy;
        public string IconBusy
        {
            get { return iconBusy; }
            set { iconBusy = value; }
        }

        /// <summary>
        /// The list is created with the node, so Nodes never returns null. The getter hands out
        /// this same list, so callers add and remove children through it directly.
        /// </summary>
        private List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>();
        public IList<TreeViewNodeInfo> Nodes
        {
            get { return nodes; }
        }

        private bool selected;
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set
            {
                Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
                text = value;
            }
        }

        private string toolTip;
        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        private TreeViewNodeFlags flags;
        public TreeViewNodeFlags Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        /// <summary>
        /// Text and Icon go through the constructor, so the non-empty check runs again; it cannot
        /// fail because Text is already valid. Selected is not copied, so the copy starts
        /// unselected, and its Nodes list starts empty.
        /// </summary>
        public TreeViewNodeInfo CloneWithoutSubnodes()
        {
            return new TreeViewNodeInfo(this.Text, this.Icon)
            {
                AddFakeNode = this.AddFakeNode,
                Expanded = this.Expanded,
                ExtraInfo = this.ExtraInfo,
                IconBusy = this.IconBusy,
                ToolTip = this.ToolTip,
                Flags = this.Flags
            };
        }
    }
}
