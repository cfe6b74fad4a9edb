/*
 * Edits and displays logon-hours values, held as byte arrays, through the LogonHoursEditor
 * control, which receives the CSS classes for allowed and denied hours. One nested adapter class
 * serves both roles. As a viewer it builds a read-only control already holding the value; as an
 * editor it builds an empty writable one that the caller fills with SetValue and reads back with
 * GetValue. Searching uses a plain text box, and no client-script parameters are supplied.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class LogonHoursValueProcessor : ValueProcessor
    {
        private string allowedHoursCssClass;
        private string deniedHoursCssClass;

        public LogonHoursValueProcessor(string allowedHoursCssClass, string deniedHoursCssClass)
        {
            this.allowedHoursCssClass = allowedHoursCssClass;
            this.deniedHoursCssClass = deniedHoursCssClass;
        }

        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.LogonHoursValueProcessor"; }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            return null;
        }

        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new LogonHoursEditorAdapter(allowedHoursCssClass ,deniedHoursCssClass);
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            // Logon hours is not yet supported in search Transformations so assign simple text box editor adapter
            return new TextBoxAdapter();
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            // Reuses the editor adapter type, since it also implements the viewer interface; each
            // call creates a new instance.
            return new LogonHoursEditorAdapter(allowedHoursCssClass, deniedHoursCssClass);
        }

        private class LogonHoursEditorAdapter : IValueEditorAdapter, IValueViewerAdapter
        {
            private readonly string allowedHoursCssClass;
            private readonly string deniedHoursCssClass;

            public LogonHoursEditorAdapter(string allowedHoursCssClass, string deniedHoursCssClass)
            {
                this.allowedHoursCssClass=allowedHoursCssClass;
                this.deniedHoursCssClass=deniedHoursCssClass;
            }

            public WebControl CreateViewer(ValueViewContext context, object value, KeyValueConfigurationCollection configParameters)
            {
                if (context == null)
                {
                    throw new System.ArgumentNullException("context");
                }
                byte[] logonHoursArray = ValueProcessorHelper.EnsureParemeterIsCorrectType<byte[]>(value);
                
                LogonHoursEditor logonHoursEditor = new LogonHoursEditor();
                logonHoursEditor.AllowedHoursCssClass = allowedHoursCssClass;
                logonHoursEditor.DeniedHoursCssClass = deniedHoursCssClass;
                // Read-only mode lets the viewer show the same control the editor uses without
                // accepting changes.
                logonHoursEditor.ReadOnly = true;
                logonHoursEditor.Value = logonHoursArray;
                return logonHoursEditor;
            }

            public WebControl CreateEditor(ValueEditContext context)
            {
                if (context == null)
                {
                    throw new System.ArgumentNullException("context");
                }
                // No value is set here; the control starts empty until SetValue assigns the stored
                // byte array.
                LogonHoursEditor logonHoursEditor = new LogonHoursEditor();
                logonHoursEditor.AllowedHoursCssClass = allowedHoursCssClass;
                logonHoursEditor.DeniedHoursCssClass = deniedHoursCssClass;
                logonHoursEditor.ReadOnly = false;
                return logonHoursEditor;
            }

            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new System.ArgumentNullException("editor");
                }
                LogonHoursEditor logonHoursEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<LogonHoursEditor>(editor);
                // Returns whatever the control currently holds, so changes made in the editor come
                // back as its byte array.
                return logonHoursEditor.Value;
            }

            public int GetValueMaskFlags(WebControl editor)
            {
                return 0;
            }

            public void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new System.ArgumentNullException("editor");
                }
                // Unlike CreateViewer, this path also passes the editor control itself through the
                // type helper before assigning the value.
                LogonHoursEditor logonHoursEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<LogonHoursEditor>(editor);
                logonHoursEditor.Value = ValueProcessorHelper.EnsureParemeterIsCorrectType<byte[]>(value);
            }

            #region IValueEditorAdapter Members

            /// <summary>
            /// Configuration parameters are ignored: parsing yields null and Configure does
            /// nothing, so the control looks the same whatever the settings.
            /// </summary>
            ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
            {
                return null;
            }

            void IValueEditorAdapter.Configure(WebControl editor, ValueEditorConfigurationOptions options)
            {
            }

            #endregion
        }
    }
}
