/*
 * Carries a flag and an HTML string for a custom page footer, both set once in the constructor and
 * exposed read-only.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Page footer settings.
	/// </summary>
	[Serializable]
	public class PageFooterSettings
	{
		private readonly bool customFooterEnabled;
		private readonly string customFooterHtml;

		public PageFooterSettings( bool customFooterEnabled, string customFooterHtml )
		{
			this.customFooterEnabled = customFooterEnabled;
			// The HTML is stored as passed, with no null check, independent of the enabled flag.
			this.customFooterHtml = customFooterHtml;
		}

		public bool CustomFooterEnabled
		{
			get { return this.customFooterEnabled; }
		}

		public string CustomFooterHtml
		{
			get { return this.customFooterHtml; }
		}
	}
}
