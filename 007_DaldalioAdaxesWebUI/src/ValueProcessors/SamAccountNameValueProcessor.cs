/*
 * Supplies the web UI behavior for one directory property: a label viewer, a single-line text box
 * for search, and an editor that switches on object class. For user and inetOrgPerson objects the
 * viewer shows the value as flat domain, backslash, then name, and the editor is a
 * SamAccountNameEditor bound to the object's domain. Any other class falls back to a plain text
 * box and an unprefixed label. The CSS class given to the constructor goes to the search box, to
 * the fallback editor and to the client script parameters.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class SamAccountNameValueProcessor : ValueProcessor
	{
		/// <summary>
		/// May be null or empty; it is passed unchanged to every text box this processor builds.
		/// </summary>
		private string textBoxCssClass;

		public SamAccountNameValueProcessor(string textBoxCssClass)
		{
			this.textBoxCssClass = textBoxCssClass;
		}

		protected override string ClientScriptTypeName
		{
			get { return "Daldalio.Adaxes.SamAccountNameValueProcessor"; }
		}

		protected override IDictionary<string, object> CreateClientScriptParameters()
		{
			var parameters = new Dictionary<string, object>();
			
			// Only a non-empty class is added, so the client script gets an empty dictionary when
			// none was given.
			if (!String.IsNullOrEmpty(textBoxCssClass))
			{
				parameters.Add("textBoxCssClass", textBoxCssClass);
			}

			return parameters;
		}

		protected override IValueEditorAdapter CreateEditorAdapter()
		{
			return new SamAccountNameEditorAdapter(textBoxCssClass);
		}

		protected override IValueSearchAdapter CreateSearchAdapter()
		{
			return new TextBoxAdapter(textBoxCssClass, TextBoxMode.SingleLine);
		}

		protected override IValueViewerAdapter CreateViewerAdapter()
		{
			return new SamAccountNameValueViewerAdapter();
		}

		private class SamAccountNameValueViewerAdapter : LabelAdapter
		{
			protected override WebControl CreateViewerForNotNullValue(ValueViewContext context, object value,
				KeyValueConfigurationCollection configParameters)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				if (value == null)
				{
					return null;
				}

				// Class names compare case-insensitively. Example: value "svc01" on a user whose
				// domain has the flat name EXAMPLE is shown as EXAMPLE\svc01.
				if (StringComparer.OrdinalIgnoreCase.Equals(context.ObjectClass, "user")
					|| StringComparer.OrdinalIgnoreCase.Equals(context.ObjectClass, "inetOrgPerson"))
				{
					string name = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
					if (!String.IsNullOrEmpty(name))
					{
						string domain = AdsiHelper.ConvertToFlatDomain(context.ObjectDomain, 
							HttpContextImpl.GetCurrent(System.Web.HttpContext.Current));
						return base.CreateViewerForNotNullValue(context, domain + "\\" + name, configParameters);
					}
					else
					{
						// An empty name is shown as if the property had no value, not as a bare
						// domain prefix.
						return CreateViewerForNullValue(context);
					}
				}
				else
				{
					// Other classes show the raw value with no domain prefix.
					return base.CreateViewerForNotNullValue(context, value, configParameters);
				}
			}
		}

		private class SamAccountNameEditorAdapter : IValueEditorAdapter
		{
			private readonly IValueEditorAdapter textBoxAdapter;

			public SamAccountNameEditorAdapter(string textBoxCssClass)
			{
				textBoxAdapter = new TextBoxAdapter(textBoxCssClass, TextBoxMode.SingleLine);
			}

			public WebControl CreateEditor(ValueEditContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// Uses the same class test as the viewer, so only user and inetOrgPerson objects
				// get the domain-aware editor.
				if (IsUser(context))
				{
					return new SamAccountNameEditor() { Domain = context.ObjectDomain };
				}
				else
				{
					return textBoxAdapter.CreateEditor(context);
				}
			}

			public object GetValue(WebControl editor)
			{
				if (editor == null)
				{
					throw new ArgumentNullException("editor");
				}

				// GetValue and SetValue tell the two editor kinds apart by the control's runtime
				// type, so they work on whichever control CreateEditor returned.
				SamAccountNameEditor samEditor = editor as SamAccountNameEditor;
				if (samEditor != null)
				{
					// An empty user name is read back as null, meaning no value.
					if (!String.IsNullOrEmpty(samEditor.UserName))
					{
						return samEditor.UserName;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return textBoxAdapter.GetValue(editor);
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

				SamAccountNameEditor samEditor = editor as SamAccountNameEditor;
				if (samEditor != null)
				{
					samEditor.UserName = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
				}
				else
				{
					textBoxAdapter.SetValue(editor, value);
				}
			}

			/// <summary>
			/// This adapter takes no configuration options: parsing yields null and Configure does
			/// nothing.
			/// </summary>
			Configuration.ValueEditorConfigurationOptions
				IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
			{
				return null;
			}

			void IValueEditorAdapter.Configure(WebControl editor, Configuration.ValueEditorConfigurationOptions options)
			{ }

			private static bool IsUser(ValueEditContext context)
			{
				return StringComparer.OrdinalIgnoreCase.Equals("user", context.ObjectClass)
					|| StringComparer.OrdinalIgnoreCase.Equals("inetOrgPerson", context.ObjectClass);
			}
		}
	}
}
