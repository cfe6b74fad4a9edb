/*
 * Shows a string property as a link through a UrlViewer. Editing and search keep the base string
 * processor's single-line text handling with the given CSS class.
 */
using System;
using System.Configuration;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class UrlValueProcessor : StringValueProcessor
	{
		public UrlValueProcessor(string editorCssClass)
			: base(editorCssClass, TextBoxMode.SingleLine)
		{ }

		protected override IValueViewerAdapter CreateViewerAdapter()
		{
			return new UrlViewerAdapter();
		}

		private class UrlViewerAdapter : ValueViewerAdapter
		{
			protected override WebControl CreateViewerForNotNullValue(ValueViewContext context, object value,
				KeyValueConfigurationCollection configParameters)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// A null value yields no control at all; any other value is taken as a string URL.
				if (value == null)
				{
					return null;
				}

				return new UrlViewer() { Url = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value) };
			}
		}
	}
}
