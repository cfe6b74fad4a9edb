/*
 * Edits a user principal name through a UpnEditor control whose domain part starts from the edited
 * object's domain. The constructor's two CSS classes style the domain and name text boxes. Values
 * move in and out as strings, and an empty editor value is read back as null.
 */
using System;
using System.Configuration;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class UpnEditorAdapter : IValueEditorAdapter
	{
		private readonly string domainTextBoxCssClass;
		private readonly string nameTextBoxCssClass;

		public UpnEditorAdapter(string domainTextBoxCssClass, string nameTextBoxCssClass)
		{
			this.domainTextBoxCssClass = domainTextBoxCssClass;
			this.nameTextBoxCssClass = nameTextBoxCssClass;
		}

		public WebControl CreateEditor(ValueEditContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Each call builds a new editor, and its domain comes from the object being edited.
			return new UpnEditor() 
			{ 
				DomainName = context.ObjectDomain,
				DomainTextBoxCssClass = this.domainTextBoxCssClass,
				NameTextBoxCssClass = this.nameTextBoxCssClass
			};
		}

		public object GetValue(WebControl editor)
		{
			if (editor == null)
			{
				throw new ArgumentNullException("editor");
			}

			UpnEditor upnEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<UpnEditor>(editor);
			// Empty text means no value, so callers get null instead of an empty string.
			if (!String.IsNullOrEmpty(upnEditor.Value))
			{
				return upnEditor.Value;
			}
			else
			{
				return null;
			}
		}

		public int GetValueMaskFlags(WebControl editor)
		{
			return 0;
		}

        public void SetValue(WebControl editor, object value)
		{
			if (editor == null)
			{
				throw new ArgumentNullException("editor");
			}
			UpnEditor upnEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<UpnEditor>(editor);
			upnEditor.Value = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
		}

		/// <summary>
		/// No configuration is supported: parsing yields null and Configure is empty.
		/// </summary>
		Configuration.ValueEditorConfigurationOptions
			IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
		{
			return null;
		}

		void IValueEditorAdapter.Configure(WebControl editor, Configuration.ValueEditorConfigurationOptions options)
		{ }
	}
}
