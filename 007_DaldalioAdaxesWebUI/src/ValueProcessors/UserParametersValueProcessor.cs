/*
 * Shows and edits the userParameters property as a single-line string. Values are formatted
 * through the property converter for userParameters with DirectoryString syntax. The editor
 * overrides only the object-to-string step of the text box, so reading the typed text back uses
 * the base text box unchanged.
 */
using System.Configuration;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class UserParametersValueProcessor : StringValueProcessor
	{
		public UserParametersValueProcessor(string editorCssClass)
			: base(editorCssClass, TextBoxMode.SingleLine)
		{ }

		protected override IValueEditorAdapter CreateEditorAdapter()
		{
			return new UserParametersEditorAdapter(this.EditorCssClass);
		}

		protected override IValueViewerAdapter CreateViewerAdapter()
		{
			return new UserParametersViewerAdapter();
		}

		private class UserParametersEditorAdapter : TextBoxAdapter
		{
			public UserParametersEditorAdapter(string cssClass)
				: base(cssClass, TextBoxMode.SingleLine)
			{
			}

			protected override string ConvertObjectToString(object obj)
			{
				// The converter is looked up on each call rather than kept in a field.
				PropertyValueConverter converter =
					PropertyValueConverter.GetConverter("userParameters", NtdsSyntax.DirectoryString);
				return converter.ConvertToString(obj);
			}
		}

		private class UserParametersViewerAdapter : LabelAdapter
		{
			protected override WebControl CreateViewerForNotNullValue(ValueViewContext context, object value,
				KeyValueConfigurationCollection configParameters)
			{
				// Every non-null value goes through the converter, and the result is shown as a
				// plain label.
				PropertyValueConverter converter =
					PropertyValueConverter.GetConverter("userParameters", NtdsSyntax.DirectoryString);
				return new Label() { Text = converter.ConvertToString(value) };
			}
		}

	}
}
