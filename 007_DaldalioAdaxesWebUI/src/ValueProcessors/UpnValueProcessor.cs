/*
 * Describes the UPN property to the web UI: a label viewer, a single-line text box for search, and
 * a two-part UpnEditor for editing. Three CSS classes are kept. The domain and name classes go to
 * the editor. The plain text box class goes to the search box and, when non-empty, to the client
 * script parameters under textBoxCssClass.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class UpnValueProcessor : ValueProcessor
	{
		private string domainTextBoxCssClass;
		private string nameTextBoxCssClass;
		private string textBoxCssClass;

		public UpnValueProcessor(string domainTextBoxCssClass, string nameTextBoxCssClass, string textBoxCssClass)
		{
			this.domainTextBoxCssClass = domainTextBoxCssClass;
			this.nameTextBoxCssClass = nameTextBoxCssClass;
			this.textBoxCssClass = textBoxCssClass;
		}

		protected override string ClientScriptTypeName
		{
			get { return "Daldalio.Adaxes.UpnValueProcessor"; }
		}

		protected override IDictionary<string, object> CreateClientScriptParameters()
		{
			var parameters = new Dictionary<string, object>();

			// An empty class is left out, so the client script can receive an empty dictionary.
			if (!String.IsNullOrEmpty(textBoxCssClass))
			{
				parameters.Add("textBoxCssClass", textBoxCssClass);
			}

			return parameters;
		}

		protected override IValueEditorAdapter CreateEditorAdapter()
		{
			// Inside this class the name UpnEditorAdapter resolves to the private nested type
			// below, not to the public class of the same name in this namespace. Changes to that
			// public class do not affect this processor.
			return new UpnEditorAdapter(domainTextBoxCssClass, nameTextBoxCssClass);
		}

		protected override IValueSearchAdapter CreateSearchAdapter()
		{
			return new TextBoxAdapter(textBoxCssClass, TextBoxMode.SingleLine);
		}

		protected override IValueViewerAdapter CreateViewerAdapter()
		{
			return new LabelAdapter();
		}

		private class UpnEditorAdapter : IValueEditorAdapter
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

				// The domain part is seeded from the object's domain; the two CSS classes style
				// its text boxes.
				UpnEditor editor = new UpnEditor();
				editor.DomainName = context.ObjectDomain;
				editor.DomainTextBoxCssClass = this.domainTextBoxCssClass;
				editor.NameTextBoxCssClass = this.nameTextBoxCssClass;
				return editor;
			}

			public object GetValue(WebControl editor)
			{
				if (editor == null)
				{
					throw new ArgumentNullException("editor");
				}

				string value = ValueProcessorHelper.EnsureParemeterIsCorrectType<UpnEditor>(editor).Value;
				// An empty string from the editor becomes null, meaning no value.
				return String.IsNullOrEmpty(value) ? null : value;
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

				UpnEditor target = ValueProcessorHelper.EnsureParemeterIsCorrectType<UpnEditor>(editor);
				target.Value = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
			}

			/// <summary>
			/// No configuration options are supported: parsing yields null and Configure does
			/// nothing.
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
}
