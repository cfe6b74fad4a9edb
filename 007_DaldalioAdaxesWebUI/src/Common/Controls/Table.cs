using System;
using System.Text;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a Adaxes control that is rendered as an HTML table element.
	/// </summary>
	public class Table : System.Web.UI.WebControls.Table, IWebControl
	{
		IHttpContext IControl.Context
		{
			get { return HttpContextImpl.GetCurrent(this.Context); }
		}

		Daldalio.Adaxes.Web.Common.Pages.IPage IControl.Page
		{
			get { return (Daldalio.Adaxes.Web.Common.Pages.IPage) this.Page; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The class string is rebuilt from scratch during PreRender so subclasses can add
			// classes in BuildCssClass just before rendering.
			StringBuilder cssClassBuilder = new StringBuilder();
			this.BuildCssClass(cssClassBuilder);
			this.CssClass = cssClassBuilder.ToString();
		}

		/// <summary>
		/// Builds a CSS class string to be applied to the control.
		/// </summary>
		/// <param name="cssClassBuilder">The CSS class string builder.</param>
		protected virtual void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");

			// An empty CssClass is skipped so the rebuilt string holds no blank entry.
			if (!string.IsNullOrEmpty(this.CssClass))
			{
				HtmlUtils.AddCssClass(cssClassBuilder, this.CssClass);
			}
		}

		#region IControl Members

		string IControl.ResolveUrl(string relativeUrl)
		{
			return this.ResolveUrl(relativeUrl);
		}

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
