/*
 * Presents a header and a directory grid as one reusable control. Its properties hold no state of
 * their own: they pass straight through to the header's name and description, and to the grid's
 * search filter, asynchronous filter builder, empty-content message and usage. ShowMessagePanel
 * swaps the grid out for a control the caller supplies.
 */
using System;
using System.Security.Principal;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    public class MyObjectsControl : UserControl
    {
        protected SimpleHeader Header;
        protected DirectoryGridView Gr;
        protected Panel MessagePanel;

        public string DisplayName
        {
            get { return Header.Name; }
            set { Header.Name = value; }
        }

        public string Description
        {
            get { return Header.Description; }
            set { Header.Description = value; }
        }

        public string SearchFilter
        {
            get { return Gr.SearchFilter; }
            set { Gr.SearchFilter = value; }
        }

        public AsyncFilterBuilder SearchAsyncFilterBuilder
        {
            get { return Gr.SearchFilterAsyncBuilder; }
            set { Gr.SearchFilterAsyncBuilder = value; }
        }

        public string GridEmptyContentMessage
        {
            get { return Gr.EmptyContentMessage; }
            set { Gr.EmptyContentMessage = value; }
        }

        public DirectoryGridViewUsage Usage
        {
            get { return Gr.Usage; }
            set { Gr.Usage = value; }
        }

        /// <summary>
        /// Forwards directly to the header, which holds the icon.
        /// </summary>
        public void SetIconUrl(string value)
        {
            Header.SetIconUrl(value);
        }

        /// <summary>
        /// Replaces the grid with specified controls.
        /// </summary>
        public void ShowMessagePanel(Control messageControl)
        {
            // Null is rejected before anything is hidden, so a failed call leaves the grid
            // showing.
            if (messageControl == null)
            {
                throw new ArgumentNullException("messageControl");
            }

            // The grid is hidden, not removed. Repeated calls keep adding controls to the same
            // panel after the earlier ones.
            Gr.Visible = false;
            MessagePanel.Visible = true;
            MessagePanel.Controls.Add(messageControl);
        }
    }
}
