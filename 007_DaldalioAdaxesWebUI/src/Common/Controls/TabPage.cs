/*
 * A panel that acts as one page of a TabControl. It carries the tabControl-page class and writes
 * its title, description and dialog title as data- attributes on its element. The three strings
 * are plain fields, not view state, so values set in code are not kept across postbacks by this
 * class.
 */
using System;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A page contained by panel.
	/// </summary>
	public class TabPage : Panel, ITabPage
	{
		#region Constants

		private const string tabControlPageCssClass = "tabControl-page";

		#endregion

		#region Fields

		private string title;
		private string description;
		private string dialogTitle;

		#endregion

		public TabPage()
		{
			// Set in the constructor, so a CssClass given later in markup or code replaces this
			// class rather than adding to it.
			this.CssClass = tabControlPageCssClass;
		}

		#region Properties

		public string Title
		{
			get { return this.title; }
			set { this.title = value; }
		}

		public string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		public string DialogTitle
		{
			get { return this.dialogTitle; }
			set { this.dialogTitle = value; }
		}

		#endregion

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");

			// These data attributes are queued before the base attributes, so they appear first on
			// the rendered element.
			writer.AddAttribute("data-title", this.title);
			writer.AddAttribute("data-description", this.description);
			writer.AddAttribute("data-dialogTitle", this.dialogTitle);

			base.AddAttributesToRender(writer);
		}

		#region IControl implementation

		event EventHandler IControl.Init
		{
			add { this.Init += value; }
			remove { this.Init -= value; }
		}

		event EventHandler IControl.Load
		{
			add { this.Load += value; }
			remove { this.Load -= value; }
		}

		event EventHandler IControl.PreRender
		{
			add { this.PreRender += value; }
			remove { this.PreRender -= value; }
		}

		#endregion
	}
}
