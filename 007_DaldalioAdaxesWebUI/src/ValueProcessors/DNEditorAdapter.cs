using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Search.Controls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Implements two adaptive features: editor and search editor.
    /// </summary>
    public sealed class DNEditorAdapter : IValueEditorAdapter, IValueSearchAdapter
    {
        /// <summary>
        /// Allowed conditions list.
        /// </summary>
        static private readonly SearchCondition[] allowedConditions =
            new SearchCondition[] {SearchCondition.Equals, SearchCondition.Contains, SearchCondition.StartWith, SearchCondition.EndsWith};

        /// <summary>
        /// Value converter.
        /// The default converter for strings is taken
        /// (just to create a new type is an overhead here).
        /// </summary>
        static private readonly StringConverter valueConverter = new StringConverter();

        /// <summary>
        /// Edit control css class.
        /// </summary>
        private readonly string editorCssClass;

        /// <summary>
        /// Dialog page url.
        /// </summary>
        private readonly string dialogPage;

        /// <summary>
        /// Dialog title.
        /// </summary>
        private readonly string dialogTitle;

        /// <summary>
        /// Selected types.
        /// </summary>
        private readonly string[] objectTypes;
        /// <summary>
        /// When true, the flag is passed unchanged to every DNEditor this adapter creates.
        /// </summary>
        private bool domainRootIsRootDse;

        /// <summary>
        /// Initializes a new instance of the <see cref="DNEditorAdapter"/> class.
        /// </summary>
        /// <param name="editorCssClass">Edit control css class.</param>
        /// <param name="dialogPage">Dialog page URL.</param>
        /// <param name="dialogTitle">Dialog title.</param>
        /// <param name="objectTypes">Object Selector selected types.</param>
        public DNEditorAdapter(string editorCssClass, string dialogPage, string dialogTitle, string[] objectTypes, bool domainRootIsRootDse)
        {
            // Only the dialog page and the type list are checked. A null CSS class or title still
            // reaches the editor as it is.
            ExceptionHelper.ThrowIfNullOrEmpty(dialogPage, "dialogPageUrl");

            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }

            this.editorCssClass = editorCssClass;
            this.dialogPage = dialogPage;
            this.dialogTitle = dialogTitle;
            // The array is stored as given, without a copy, so every editor made here shares it
            // with the caller.
            this.objectTypes = objectTypes;
            this.domainRootIsRootDse = domainRootIsRootDse;
        }

        #region IValueEditorAdapter Members

        /// <summary>
        /// Creates the edit control.
        /// </summary>
        /// <param name="context">Context for creating the edit control.</param>
        /// <returns>
        /// The edit control instance.
        /// </returns>
        WebControl IValueEditorAdapter.CreateEditor(ValueEditContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // In edit mode the editor is scoped to the domain of the object being edited.
            return this.CreateEditor(context.ObjectDomain);
        }

        /// <summary>
        /// Gets the value from an edit control.
        /// </summary>
        /// <param name="editor">Edit control instance.</param>
        /// <returns>
        /// Value retrieved from a passed DN editor.
        /// </returns>
        object IValueEditorAdapter.GetValue(WebControl editor)
        {
            return GetValue(editor);
        }

        /// <summary>
        /// Ges the value mask flags.
        /// </summary>
        /// <param name="editor">The editor to get value.</param>
        /// <returns>Property value mask flags.</returns>
        int IValueEditorAdapter.GetValueMaskFlags(WebControl editor)
        {
            // Zero means no bit mask is reported, so a DN value is treated as a whole value rather
            // than as a set of flags.
            return 0;
        }

        /// <summary>
        /// Sets the value in the edit control.
        /// </summary>
        /// <param name="editor">Edit control instance.</param>
        /// <param name="value">The value being set.</param>
        void IValueEditorAdapter.SetValue(WebControl editor, object value)
        {
            SetValue(editor, value);
        }

        /// <summary>
        /// Parses configuration options.
        /// </summary>
        /// <param name="parameters">Configuration parameters.</param>
        /// <returns>
        /// Configuration options.
        /// </returns>
        ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(KeyValueConfigurationCollection parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Option parsing is delegated entirely to DNEditorConfigurationOptions.
            return new DNEditorConfigurationOptions(parameters);
        }

        /// <summary>
        /// Configures the specified editor.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="options">The options.</param>
        void IValueEditorAdapter.Configure(WebControl editor, ValueEditorConfigurationOptions options)
        {
            // Editors of another type are silently skipped rather than rejected.
            DNEditor dnEditor = editor as DNEditor;

            if (dnEditor == null)
            {
                return;
            }

            DNEditorConfigurationOptions settings =
                options as DNEditorConfigurationOptions;

            // Options of another type are ignored, and the editor keeps the settings it got at
            // creation.
            if (settings == null)
            {
                return;
            }

            // The type and filter settings replace the creation-time ObjectTypes only when
            // ResetDefaultFilter is set. Without it, the processor's type list stays in force.
            if (settings.ResetDefaultFilter)
            {
                dnEditor.CommonObjectTypes = settings.CommonObjectTypes;
                dnEditor.ObjectTypes = settings.ObjectTypes;
                dnEditor.LdapFilter = settings.LdapFilter;
            }

            // The base container and auto-start settings are applied whether or not the filter was
            // reset.
            dnEditor.BaseContainerDN = settings.BaseContainerDN;
            dnEditor.AutoStartSearch = settings.AutoStartSearch;
        }

        #endregion IValueEditorAdapter Members

        #region IValueSearchAdapter Members

        /// <summary>
        /// Gets the collection of conditions allowed for the editor type.
        /// </summary>
        IList<SearchCondition> IValueSearchAdapter.AllowedConditions
        {
            // DN search is limited to string matching conditions. Bit-flag conditions are not
            // offered.
            get { return allowedConditions; }
        }

        /// <summary>
        /// Converter to/from serialized to string representation.
        /// </summary>
        TypeConverter IValueSearchAdapter.ValueConverter
        {
            get { return valueConverter; }
        }

        /// <summary>
        /// Creates the edit control.
        /// </summary>
        /// <param name="context">Context for creating the edit control.</param>
        /// <returns>
        /// The edit control instance.
        /// </returns>
        WebControl IValueSearchAdapter.CreateEditor(ValueSearchContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // In search mode the scope comes from the search base object's domain, not from an
            // edited object.
            return this.CreateEditor(context.BaseObjectDomain);
        }

        /// <summary>
        /// Gets the value from an edit control.
        /// </summary>
        /// <param name="editor">Edit control instance.</param>
        /// <returns>
        /// Value retrieved from a passed DN editor.
        /// </returns>
        object IValueSearchAdapter.GetValue(WebControl editor)
        {
            return GetValue(editor);
        }

        /// <summary>
        /// Sets the value in the edit control.
        /// </summary>
        /// <param name="editor">Edit control instance.</param>
        /// <param name="value">The value being set.</param>
        void IValueSearchAdapter.SetValue(WebControl editor, object value)
        {
            SetValue(editor, value);
        }

        #endregion // IValueSearchAdapter Members

        /// <summary>
        /// Creates the edit control.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <returns>Edit control instance.</returns>
        private WebControl CreateEditor(string domain)
        {
            DNEditor editor = new DNEditor();

            editor.CssClass = this.editorCssClass;
            editor.DialogPage = this.dialogPage;
            editor.DialogTitle = this.dialogTitle;
            editor.ObjectTypes = this.objectTypes;
            editor.DomainRootIsRootDse = this.domainRootIsRootDse;

            // With a known domain, the selector is kept within that domain's forest. With a null
            // or empty domain, the search is not restricted and Domain is left unset.
            if(!string.IsNullOrEmpty(domain))
            {
                editor.Domain = domain;
                editor.SearchOnlyInDomainForest = true;
            }
            else
            {
                editor.SearchOnlyInDomainForest = false;
            }

            return editor;
        }

        /// <summary>
        /// Gets the value from an edit control.
        /// </summary>
        /// <param name="editor">Edit control instance.</param>
        /// <returns>
        /// Value retrieved from a passed DN editor.
        /// </returns>
        private static object GetValue(WebControl editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            DNEditor dnEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<DNEditor>(editor);

            // An empty DN is reported as null, so callers see "no value" rather than an empty
            // string.
            if (!string.IsNullOrEmpty(dnEditor.Value))
            {
                return dnEditor.Value;
            }

            return null;
        }

        /// <summary>
        /// Sets the value in the edit control.
        /// </summary>
        /// <param name="editor">Edit control instance.</param>
        /// <param name="value">The value being set.</param>
        private static void SetValue(WebControl editor, object value)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            DNEditor dnEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<DNEditor>(editor);
            // The value must already be a string. Any other type is rejected by the helper.
            string dn = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);

            dnEditor.Value = dn;
        }
    }
}
