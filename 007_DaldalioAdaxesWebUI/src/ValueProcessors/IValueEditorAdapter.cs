/*
 * Works with an editor control: CreateEditor builds it, and the other members read or set its
 * value. ParseConfigurationOptions produces the options that Configure applies to an editor.
 */
using System.Web.UI.WebControls;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public interface IValueEditorAdapter
	{
		WebControl CreateEditor(ValueEditContext context);
		object GetValue(WebControl editor);
		int GetValueMaskFlags(WebControl editor);
		void SetValue(WebControl editor, object value);

		ValueEditorConfigurationOptions ParseConfigurationOptions(KeyValueConfigurationCollection parameters);
		void Configure(WebControl editor, ValueEditorConfigurationOptions options);
	}
}
