/*
 * Renders its TabPage children as a tab strip: a one-row table whose first cell holds a list of
 * links, one per visible page and each aimed at that page's client id, and whose second cell holds
 * the pages themselves. A client script component runs in the browser and exchanges the selected
 * page index with the server through client state. The child collection accepts only TabPage
 * controls, and TabPageCollection is a typed view over that same collection. In print view no
 * table or list is written: each visible page is preceded by its title in an h2, and client-side
 * injection is turned off.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

#endregion

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A tab control.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.TabControl")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/TabControl.js")]
	public class TabControl : ScriptControlBase, ITabControl
	{
		#region Constants

		private const string DefaultCssClass = "tabControl";

		private const string TabControlPageNavCssClass = "tabControl-pageNav";
		private const string TabControlPageNavCellCssClass = "tabControl-pageNavCell";
		private const string TabControlPageCellCssClass = "tabControl-pageCell";

		private const string HiddenTabsCssClass = "tabControl-hiddenTabs";

		private const string PrintViewTitleCssClass = "tabControl-printViewTitle";

		#endregion

		#region Fields

		private TabPageCollection tabPages;
		/// <summary>
		/// Kept in a field, not in view state; on postback its value comes from the client state
		/// string parsed in LoadClientState.
		/// </summary>
		private int selectedPageIndex;

		#endregion

		public TabControl()
		{
			// Turns on the client state round trip that carries the selected page index between
			// the browser and the server.
			this.EnabledClientState = true;
		}

		#region ITabControl members

		IList<ITabPage> ITabControl.TabPages
		{
			get { return this.TabPages; }
		}

		#endregion

		#region ClientState overrides

		[ClientProperty]
		[ClientPropertyName("selectedPageIndex")]
		public int SelectedPageIndex
		{
			get { return this.selectedPageIndex; }
			set { this.selectedPageIndex = value; }
		}

		public bool ShowTabsPanel
		{
			// Defaults to true when nothing has been stored in view state.
			get { return this.ViewStateAccessor.GetValue("showTabsPanel", true); }
			set { this.ViewStateAccessor.SetValue("showTabsPanel", value); }
		}

		protected override void LoadClientState(string source)
		{
			// The client state must be an integer in invariant format, so "2" becomes 2 whatever
			// the server culture is; an empty or non-numeric string makes int.Parse throw.
			this.selectedPageIndex = int.Parse(source, CultureInfo.InvariantCulture);
		}

		#endregion

		/// <summary>
		/// Create a control collection for this control's children.
		/// </summary>
		protected override ControlCollection CreateControlCollection()
		{
			// Children are handled by another collection.
			return new TabPageControlCollection(this);
		}

		/// <summary>
		/// A control to manage child TabPages.
		/// </summary>
		private class TabPageControlCollection : ControlCollection
		{
			public TabPageControlCollection(Control owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Rejects any child that is not a TabPage, which lets the casts in TabPageCollection
			/// and RenderContents hold; a null child throws ArgumentNullException before the type
			/// test.
			/// </summary>
			public override void Add(Control child)
			{
				if (child == null) throw new ArgumentNullException("child");

				if (child is TabPage)
				{
					base.Add(child);
				}
				else
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
						Daldalio.Adaxes.Web.Resources.Strings.CannotHaveChildrenOfType, "TabControl", child.GetType().Name));
				}
			}

			/// <summary>
			/// Applies the same guard to positional inserts, which TabPageCollection uses for both
			/// Add (at index -1) and Insert.
			/// </summary>
			public override void AddAt(int index, Control child)
			{
				if (child == null) throw new ArgumentNullException("child");

				if (child is TabPage)
				{
					base.AddAt(index, child);
				}
				else
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
						Daldalio.Adaxes.Web.Resources.Strings.CannotHaveChildrenOfType, "TabControl", child.GetType().Name));
				}
			}
		}

		#region Overrides

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			// The hidden-tabs class is added only when ShowTabsPanel is false, so styles can hide
			// the tab strip while the pages still render.
			if (!this.ShowTabsPanel)
			{
				HtmlUtils.AddCssClass(cssClassBuilder, HiddenTabsCssClass);
			}

			base.BuildCssClass(cssClassBuilder);
		}

		protected override HtmlTextWriterTag TagKey
		{
			// The outer element is a div; RenderContents writes either the table or the print
			// layout inside it.
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");

			if (!this.PrintView)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Table);

				writer.RenderBeginTag(HtmlTextWriterTag.Tr);

				writer.AddAttribute(HtmlTextWriterAttribute.Class, TabControlPageNavCellCssClass);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);

				writer.AddAttribute(HtmlTextWriterAttribute.Class, TabControlPageNavCssClass);
				writer.RenderBeginTag(HtmlTextWriterTag.Ul);

				foreach (TabPage page in this.TabPages)
				{
					// Invisible pages get no tab link, and ASP.NET also skips rendering them in
					// the page cell.
					if (page.Visible)
					{
						writer.RenderBeginTag(HtmlTextWriterTag.Li);

						// The link targets the page's client id, so a page with client id tab1
						// gets href "#tab1".
						writer.AddAttribute(HtmlTextWriterAttribute.Href, "#" + page.ClientID);
						writer.RenderBeginTag(HtmlTextWriterTag.A);
						writer.Write(page.Title);

						writer.RenderEndTag(); // A
						writer.RenderEndTag(); // Li
					}
				}

				writer.RenderEndTag(); // Ul
				writer.RenderEndTag(); // Td

				writer.AddAttribute(HtmlTextWriterAttribute.Class, TabControlPageCellCssClass);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);

				// Renders all the child TabPages together inside the page cell.
				base.RenderContents(writer);

				writer.RenderEndTag(); // Td
				writer.RenderEndTag(); // Tr

				writer.RenderEndTag(); // Table
			}
			else
			{
				foreach (TabPage page in this.TabPages)
				{
					if (!page.Visible)
					{
						continue;
					}

					writer.AddAttribute(HtmlTextWriterAttribute.Class, PrintViewTitleCssClass);
					writer.RenderBeginTag(HtmlTextWriterTag.Div);

					writer.AddAttribute(HtmlTextWriterAttribute.Class, "pane-title");
					writer.RenderBeginTag(HtmlTextWriterTag.H2);

					writer.Write(page.Title);

					writer.RenderEndTag(); // </h2>
					writer.RenderEndTag(); // </div>

					// Each page is rendered directly after its title block.
					page.RenderControl(writer);
				}
			}
		}

		protected override bool IsClientSideInjectionEnabled
		{
			// Returns false in print view, to match the static layout that RenderContents writes
			// there.
			get { return !PrintView; }
		}

		#endregion

		#region Properties

		public TabPageCollection TabPages
		{
			get
			{
				// Created on first access. It holds no pages of its own and reads and writes this
				// control's Controls collection.
				if (this.tabPages == null)
				{
					this.tabPages = new TabPageCollection(this);
				}

				return this.tabPages;
			}
		}

		public bool PrintView
		{
			// Defaults to false when nothing has been stored in view state.
			get { return this.ViewStateAccessor.GetValue("printView", false); }
			set { this.ViewStateAccessor.SetValue("printView", value); }
		}

		#endregion
		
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
