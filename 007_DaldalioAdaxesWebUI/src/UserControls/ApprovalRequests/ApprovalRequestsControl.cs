using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ApprovalRequests
{
	/// <summary>
	/// Represent a user control that allows approval requests handling - Approve, Deny and Cancel.
	/// </summary>
	public class ApprovalRequestsControl : UserControl
	{
		/// <summary>
		/// The Ajax UpdateProgress control that shows the progress message when 
		/// AJAX calls are made.
		/// </summary>
		protected UpdateProgress UpdateProgress1;

		/// <summary>
		/// The header displaying the type of the grid.
		/// </summary>
		protected SimpleHeader Header;
		/// <summary>
		/// The context of the grid update panel. 
		/// </summary>
		protected UpdatePanel GridPanel;
		/// <summary>
		/// The grid of the approval requests.
		/// </summary>
		protected ApprovalRequestGrid Grid;

		#region Public Properties

		/// <summary>
		/// Gets or sets the description of the header.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get
			{
				return Header.Description;
			}
			set
			{
                // Only forwards to the header; Grid and Header must exist before these properties
                // are set.
                Header.Description = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the header.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get
			{
				return Header.Name;
			}
			set
			{
				Header.Name = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the approval request grid.
		/// </summary>
		public ApprovalRequestGridType GridType
		{
			get
			{
				return Grid.Type;
			}
			set
			{
				// Set before the grid's OnLoad so the status list and presenter see the right
				// type.
				Grid.Type = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the view from which the grid is loaded.
		/// </summary>
		public string ParentViewName
		{
			get
			{
				return Grid.ParentViewName;
			}
			set
			{
				Grid.ParentViewName = value;
			}
		}

		#endregion


		/// <summary>
		/// Sets the skin ID of the header icon.
		/// </summary>
		/// <param name="value">The skin ID.</param>
		public void SetHeaderIconSkinID(string value)
		{
			Header.SetIconSkinID(value);
		}
	}
}
