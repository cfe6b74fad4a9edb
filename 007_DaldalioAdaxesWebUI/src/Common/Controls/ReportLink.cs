using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Reports;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents <see cref="IReport"/> link that build the URL for reports and render report names visually.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ReportLink : HyperLink
	{
		/// <summary>
		/// Gets or sets the key assigned to the report.
		/// </summary>
		[DefaultValue("")]
		public string ReportKey
		{
			get
			{
				object accessKey = ViewState["ReportKey"];
				if (accessKey == null)
					return string.Empty;

				return (string)accessKey;
			}
			set { ViewState["ReportKey"] = value; }
		}

		#region Overrides

		/// <summary>
		/// Adds the attributes of this <see cref="T:System.Web.UI.WebControls.HyperLink"/> control to the output stream for rendering on the client.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// NavigateUrl serves as a format template in which "{0}" becomes the report key.
			// Because the result is written back, a template without "{0}" stays the same on each
			// later render.
			NavigateUrl = string.Format(CultureInfo.InvariantCulture, NavigateUrl, ReportKey);
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Renders the contents of the control to the specified writer.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// The displayed text is always the report's name from the factory, never the
			// hyperlink's Text.
			IReport report = ReportFactory.Create(ReportKey);
			writer.Write(report.Name);
		}
		#endregion
	}
}
