using System;
using System.Text;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a control that is rendered as an HTML tr element.
	/// </summary>
	public class TableRow : System.Web.UI.WebControls.TableRow, ITableRow
	{
		IHttpContext IControl.Context
		{
			get { return HttpContextImpl.GetCurrent(this.Context); }
		}

		Daldalio.Adaxes.Web.Common.Pages.IPage IControl.Page
		{
			get { return (Daldalio.Adaxes.Web.Common.Pages.IPage)this.Page; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The class string is rebuilt during PreRender so subclasses can append their own
			// classes in BuildCssClass.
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

			// Unlike Table, the current CssClass is appended raw, and a subclass adding classes
			// after base must supply its own separator.
			cssClassBuilder.Append(this.CssClass);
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
