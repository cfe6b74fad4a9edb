/*
 * Event data carrying a tree-view node's extra-info string, which is checked to be neither null
 * nor empty.
 */
#region

using System;

using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class TreeViewNodeEventArgs : EventArgs
    {
        private string nodeExtraInfo;

        public TreeViewNodeEventArgs(string nodeExtraInfo)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(nodeExtraInfo, "nodeExtraInfo");

            this.nodeExtraInfo = nodeExtraInfo;
        }

        public string NodeExtraInfo
        {
            get { return nodeExtraInfo; }
        }
    }
}
