/*
 * Displays, edits and searches a boolean directory value. The viewer turns true or false into a
 * tick image or a text label: it follows configuration options when any are given, and otherwise
 * uses localized Yes/No, or the base label formatting when the value is not a bool. One private
 * adapter serves both editing and searching through explicit interface members that route to
 * shared helpers, all of which build or read a BooleanEditor. The CSS class given to the
 * constructor is the one piece of state shared by the processor, its client script parameters and
 * every editor it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using ArgumentNullException = System.ArgumentNullException;
using InvalidOperationException = System.InvalidOperationException;
using ArgumentException = System.ArgumentException;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;

using Resources;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Gets value from boolean attribute.
    /// </summary>
    /// <remarks>Value is displayed in a text label or as an image.</remarks>
    public class BooleanValueProcessor : ValueProcessor
    {
        /// <summary>
        /// May be null or empty; then no client parameters are produced and editors keep their
        /// default CSS class.
        /// </summary>
        private string editorCssClass;
        public BooleanValueProcessor(string editorCssClass)
        {
            this.editorCssClass = editorCssClass;
        }

        #region ValueProcessor Members
        protected override string ClientScriptTypeName
        {
            get
            {
                return "Daldalio.Adaxes.BooleanValueProcessor";
            }
        }

        /// <summary>
        /// Static, so every instance returns the same array.
        /// </summary>
        private static readonly Type[] requiredScriptComponentTypes = new[] { typeof(BooleanEditor) };

        protected override ICollection<Type> RequiredScriptComponentTypes
        {
            get
            {
                return requiredScriptComponentTypes;
            }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            // Returns null rather than an empty dictionary when there is no class to pass.
            if (string.IsNullOrEmpty(editorCssClass))
            {
                return null;
            }
            return new Dictionary<string, object>() { { "editorCssClass", editorCssClass } };
        }

        /// <summary>
        /// Editing and searching both get a new BooleanEditorAdapter built with the same CSS class.
        /// </summary>
        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new BooleanEditorAdapter(editorCssClass);
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            return new BooleanEditorAdapter(editorCssClass);
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new BooleanViewerAdapter();
        }

        #endregion
        /// <summary>
        /// Exposes the constructor value to derived classes.
        /// </summary>
        protected string EditorCssClass
        {
            get
            {
                return editorCssClass;
            }
        }

        /// <summary>
        /// Adapter that implements <see cref="IValueViewerAdapter"/> interface to display boolean value
        /// as a text label or an image.
        /// </summary>
        private class BooleanViewerAdapter : LabelAdapter
        {

            #region Methods - Protected

            /// <summary>
            /// With a non-empty configuration, a true value in StaticImageOrLabel or
            /// StaticImageOrEmpty mode becomes a tick icon. Any other bool becomes a label with the
            /// configured or Yes/No text. Without configuration, or when the value is not a bool,
            /// the label text comes from ConvertValueToDisplayString.
            /// </summary>
            protected override WebControl CreateViewerForNotNullValue(ValueViewContext context,
                object value, KeyValueConfigurationCollection configParameters)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                if(value == null)
                {
                    return null;
                }

                if (configParameters != null && configParameters.Count > 0)
                {

                    var configOptions =
                        new BooleanEditorConfigurationOptions(configParameters);

                    try
                    {
                        // Unboxing throws InvalidCastException for any other boxed type. The empty
                        // catch then lets control fall through to the generic label at the end.
                        var booleanValue = (bool)value;
                        if (booleanValue)
                        {
                            // False values never get an image, even in the image modes; they fall
                            // through to the text label below.
                            if (configOptions.EditorMode == BooleanEditorMode.StaticImageOrLabel
                                || configOptions.EditorMode == BooleanEditorMode.StaticImageOrEmpty)
                            {
                                return new Image()
                                {
                                    ImageUrl = CommonImages.BuildImageUrl("tick.icon.png")
                                };
                            }

                        }
                        var resultText = GetConfiguredText(booleanValue, configOptions);

                        return new Label()
                        {
                            Text = resultText,
                            CssClass =  "long-text-correct-wrap"
                        };
                    }
                    catch(InvalidCastException)
                    {
                    }
                }

                // Reached when configuration is null or empty, or when the cast above failed.
                return new Label() { Text = ConvertValueToDisplayString(context, value), CssClass= "long-text-correct-wrap" };
            }

            /// <summary>
            /// Example: true gives the Yes resource and false gives No. A boxed string "true" fails
            /// the cast and goes to the base, which HTML-encodes its ToString.
            /// </summary>
            protected override string ConvertValueToDisplayString(ValueViewContext context, object value)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                if (value == null)
                {
                    return string.Empty;
                }

                try
                {
                    var booleanValue = (bool)value;
                    if (booleanValue == true)
                    {
                        return global::Resources.ValueProcessorStrings.Yes;
                    }
                    return global::Resources.ValueProcessorStrings.No;
                }
                catch (InvalidCastException)
                {
                    return base.ConvertValueToDisplayString(context, value);
                }
            }

            /// <summary>
            /// Custom text is used only when it is non-empty, and it is HTML-encoded first;
            /// otherwise the localized Yes or No string is returned as-is.
            /// </summary>
            private string GetConfiguredText(bool booleanValue,
                BooleanEditorConfigurationOptions configOptions)
            {
                if (booleanValue == true)
                {
                    if (!String.IsNullOrEmpty(configOptions.CustomTrueText))
                    {
                        return HttpUtility.HtmlEncode(configOptions.CustomTrueText);
                    }

                    return global::Resources.ValueProcessorStrings.Yes;
                }

                if (!String.IsNullOrEmpty(configOptions.CustomFalseText))
                {
                    return HttpUtility.HtmlEncode(configOptions.CustomFalseText);
                }

                return global::Resources.ValueProcessorStrings.No;
            }
            #endregion
        }

        /// <summary>
        /// Adapter that implements <see cref="IValueEditorAdapter"/> interface to process input from
        /// <see cref="BooleanEditor"/> control.
        /// </summary>
        private sealed class BooleanEditorAdapter : IValueEditorAdapter, IValueSearchAdapter
        {
            /// <summary>
            /// Applied by CreateEditor only when non-empty.
            /// </summary>
            private string editorCssClass;

            public BooleanEditorAdapter(string editorCssClass)
            {
                this.editorCssClass = editorCssClass;
            }

            #region Fields

            private static readonly BooleanConverter valueConverter = new BooleanConverter();

            /// <summary>
            /// Only equality and emptiness tests are offered; there are no ordering conditions for
            /// booleans.
            /// </summary>
            private static readonly SearchCondition[] allowedConditions = new[] {
            SearchCondition.Equals, SearchCondition.DoesNotEqual, SearchCondition.IsNotEmpty,
            SearchCondition.IsEmpty
        };

            #endregion

            #region IValueEditorAdapter Members

            /// <summary>
            /// The context is ignored and the editor always starts in SimpleCheckbox mode;
            /// Configure can change the mode afterwards.
            /// </summary>
            WebControl IValueEditorAdapter.CreateEditor(ValueEditContext context)
            {
                return CreateEditor(BooleanEditorMode.SimpleCheckbox);
            }

            object IValueEditorAdapter.GetValue(WebControl editor)
            {
                return GetValue(editor);
            }
            /// <summary>
            /// Always 0 for this editor.
            /// </summary>
            int IValueEditorAdapter.GetValueMaskFlags(WebControl editor)
            {
                return 0;
            }

            void IValueEditorAdapter.SetValue(WebControl editor, object value)
            {
                SetValue(editor, value);
            }

            /// <summary>
            /// A null collection throws; otherwise it is wrapped in
            /// BooleanEditorConfigurationOptions, the type Configure later checks for.
            /// </summary>
            ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(
                KeyValueConfigurationCollection parameters)
            {
                if (parameters == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                return new BooleanEditorConfigurationOptions(parameters);
            }

            /// <summary>
            /// An editor or options object of another type is ignored silently, leaving the editor
            /// as created.
            /// </summary>
            void IValueEditorAdapter.Configure(
                WebControl editor, ValueEditorConfigurationOptions options)
            {
                var booleanEditor = editor as BooleanEditor;
                if (booleanEditor == null)
                {
                    return;
                }

                var booleanOptions = options as BooleanEditorConfigurationOptions;
                if (booleanOptions == null)
                {
                    return;
                }

                booleanEditor.EditorMode = booleanOptions.EditorMode;
                booleanEditor.CustomTrueText = booleanOptions.CustomTrueText;
                booleanEditor.CustomFalseText = booleanOptions.CustomFalseText;
            }

            #endregion

            #region IValueSearchAdapter Members

            IList<SearchCondition> IValueSearchAdapter.AllowedConditions
            {
                get
                {
                    return allowedConditions;
                }
            }

            TypeConverter IValueSearchAdapter.ValueConverter
            {
                get
                {
                    return valueConverter;
                }
            }

            /// <summary>
            /// The search editor is built exactly like the edit editor: a SimpleCheckbox with no
            /// configuration applied here.
            /// </summary>
            WebControl IValueSearchAdapter.CreateEditor(ValueSearchContext context)
            {
                return CreateEditor(BooleanEditorMode.SimpleCheckbox);
            }
            object IValueSearchAdapter.GetValue(WebControl editor)
            {
                return GetValue(editor);
            }

            void IValueSearchAdapter.SetValue(WebControl editor, object value)
            {
                SetValue(editor, value);
            }
            #endregion

            /// <summary>
            /// Shared by both CreateEditor members; the mode comes from the caller and the CSS
            /// class from the constructor.
            /// </summary>
            private WebControl CreateEditor(BooleanEditorMode editorMode)
            {
                var editor = new BooleanEditor();
                editor.EditorMode = editorMode;
                if (!String.IsNullOrEmpty(editorCssClass))
                {
                    editor.CssClass = editorCssClass;
                }
                return editor;
            }

            /// <summary>
            /// A control that is not a BooleanEditor yields null instead of an error, the same
            /// result as an unset value.
            /// </summary>
            private static object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                var booleanEditor = editor as BooleanEditor;

                if (booleanEditor == null)
                {
                    return null;
                }

                return booleanEditor.Value;
            }

            private static void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                var booleanEditor = editor as BooleanEditor;

                if (booleanEditor == null)
                {
                    return;
                }

                // The as-cast turns null and any non-bool value into null, which clears the editor
                // instead of throwing.
                booleanEditor.Value = value as bool?;
            }
        }
    }
}
