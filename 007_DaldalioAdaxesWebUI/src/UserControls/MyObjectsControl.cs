/*
 * Header plus object grid whose name, description, icon and search filter are set by the hosting
 * page through pass-through members. The grid shows only the Name and Description columns.
 * ShowMessagePanel swaps the grid out for a message control supplied by the caller.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	public class MyObjectsControl : System.Web.UI.UserControl
	{
		protected SimpleHeader Header;
		protected Panel GridPanel;
		protected UpdatePanel GridUpdatePanel;
		protected DirectoryObjectGrid Grid;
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
			get { return Grid.SearchFilter; }
			set { Grid.SearchFilter = value; }
		}


		public void SetIconSkinID(string value)
		{
			Header.SetIconSkinID(value);
		}

		/// <summary>
		/// Used to hide grid and display some message, for example an error message.
		/// </summary>
		public void ShowMessagePanel(Control messageControl)
		{
			if (messageControl == null)
			{
				throw new ArgumentNullException("messageControl");
			}
			GridPanel.Visible = false;
			MessagePanel.Visible = true;
			// Adds rather than replaces, so two calls show both messages while the grid stays
			// hidden.
			MessagePanel.Controls.Add(messageControl);
		}


		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Grid.SetVisibleColumns(new string[] { "Name", "Description" });
		}
	}
}
