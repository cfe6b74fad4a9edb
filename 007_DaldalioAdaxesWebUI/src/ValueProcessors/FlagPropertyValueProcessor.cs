/*
 * Provides a base value processor for integer bit-flag properties, where each derived class
 * supplies a map from flag value to resource key. The map is built lazily, once per processor
 * instance, and shared by two nested adapters. The search adapter shows a flag-picking editor with
 * localized names and can narrow the flags per search context through an optional filter. The
 * viewer adapter renders the set flags as an HTML list, while editing uses a plain text box. The
 * client script parameters read the resolved title, description and flag names back through the
 * search adapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Search.Controls;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Derived classes fill the flag map through InitFlagDescriptions and may narrow it per search
    /// by overriding FlagFilter.
    /// </summary>
    public abstract class FlagPropertyValueProcessor : ValueProcessor
    {
        /// <summary>
        /// FlagSearchEditor is the client component this processor needs, held in one static array
        /// shared by every instance.
        /// </summary>
        private static readonly Type[] requiredScriptComponentTypes =
            new[] {typeof (FlagSearchEditor)};

        /// <summary>
        /// Dictionary containing flag descriptions.
        /// </summary>
        private Dictionary<int, string> flagDescriptions;

        private string searchEditorCssClass;
        /// <summary>
        /// Title and description are kept as resource keys; the search adapter resolves them to
        /// text each time they are read.
        /// </summary>
        private string searchEditorDialogTitleKey;
        private string searchEditorDialogDescriptionKey;

        protected FlagPropertyValueProcessor(string searchEditorCssClass,
            string searchEditorDialogTitleKey, string searchEditorDialogDescriptionKey)
        {
            // All three arguments must be non-empty; the checks run before any field is set.
            ExceptionHelper.ThrowIfNullOrEmpty(searchEditorCssClass, "searchEditorCssClass");
            ExceptionHelper.ThrowIfNullOrEmpty(searchEditorDialogTitleKey, "searchEditorDialogTitleKey");
            ExceptionHelper.ThrowIfNullOrEmpty(searchEditorDialogDescriptionKey, "searchEditorDialogDescriptionKey");

            this.searchEditorCssClass = searchEditorCssClass;
            this.searchEditorDialogTitleKey = searchEditorDialogTitleKey;
            this.searchEditorDialogDescriptionKey = searchEditorDialogDescriptionKey;
        }

        /// <summary>
        /// Receives an empty dictionary to fill, mapping a flag value (which may span several bits)
        /// to a resource key, not to display text.
        /// </summary>
        protected abstract void InitFlagDescriptions(IDictionary<int, string> value);

        /// <summary>
        /// Server-side client value processor type name.
        /// </summary>
        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.FlagPropertyValueProcessor"; }
        }

        /// <summary>
        /// The filter changes the dictionary it is given in place; nothing is returned.
        /// </summary>
        protected delegate void FlagDescriptionsFilter(IDictionary<int, string> original,
            ValueSearchContext context);

        /// <summary>
        /// Null by default, so the search editor shows every flag unless a derived class returns a
        /// filter.
        /// </summary>
        protected virtual FlagDescriptionsFilter FlagFilter
        {
            get { return null; }
        }

        /// <summary>
        /// Gets flag descriptions collection.
        /// </summary>
        private IDictionary<int, string> FlagDescriptions
        {
            get
            {
                // The map is stored only after InitFlagDescriptions returns, so if that call
                // throws, the field stays null and the next access tries again.
                if (flagDescriptions == null)
                {
                    Dictionary<int, string> result = new Dictionary<int, string>();
                    InitFlagDescriptions(result);
                    flagDescriptions = result;
                }
                return flagDescriptions;
            }
        }

        /// <summary>
        /// Gets the types of client components required for correct work of the value processor.
        /// </summary>
        /// <value>Collection of client component types.</value>
        protected override ICollection<Type> RequiredScriptComponentTypes
        {
            get { return requiredScriptComponentTypes; }
        }

        /// <summary>
        /// Creates the client script parameters.
        /// </summary>
        /// <returns>Dictionary of the client side parameters.</returns>
        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            // The cast succeeds only while the base SearchAdapter is a FlagSearchEditorAdapter, as
            // CreateSearchAdapter returns; any other adapter type throws InvalidCastException.
            FlagSearchEditorAdapter adapter = (FlagSearchEditorAdapter)SearchAdapter;

            Dictionary<string, object> result = new Dictionary<string, object>();

            result.Add("searchEditorCssClass", searchEditorCssClass);

            result.Add("searchEditorDialogTitle", adapter.DialogTitle);
            result.Add("searchEditorDialogDescription", adapter.DialogDescription);

            // There is no search context here, so FlagFilter is not applied and the client
            // receives every flag with its localized name.
            IDictionary<int, string> flagDescriptions = adapter.GetFlagDescriptions();
            Dictionary<string, string> serverFlagDescriptions = new Dictionary<string, string>(flagDescriptions.Count);
            foreach (KeyValuePair<int, string> pair in flagDescriptions)
            {
                // Keys are formatted with the invariant culture, so flag 512 always becomes "512"
                // whatever the request culture.
                serverFlagDescriptions.Add(
                    pair.Key.ToString(CultureInfo.InvariantCulture), pair.Value);
            }

            result.Add("flagDescriptions", serverFlagDescriptions);

            return result;
        }

        /// <summary>
        /// Creates the editor adapter.
        /// </summary>
        /// <returns>Value editor adapter. <see cref="TextBoxAdapter"/></returns>
        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            // Editing shows the raw integer in a text box; only search and view interpret the
            // bits.
            return new TextBoxAdapter();
        }

        /// <summary>
        /// Creates the search adapter.
        /// </summary>
        /// <returns>Value searcher adapter. <see cref="FlagSearchEditorAdapter"/></returns>
        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            // Passes the cached key map itself, unresolved; the adapter turns keys into text each
            // time it needs them.
            return new FlagSearchEditorAdapter(
                searchEditorCssClass, FlagDescriptions, FlagFilter,
                searchEditorDialogTitleKey, searchEditorDialogDescriptionKey);
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            // The viewer shares the same cached key map as the search adapter.
            return new FlagPropertyViewerAdapter(FlagDescriptions);
        }

        private class FlagSearchEditorAdapter : IValueSearchAdapter
        {
            /// <summary>
            /// Custom is the only condition, because the search value is a pair of bit masks rather
            /// than text.
            /// </summary>
            private static readonly SearchCondition[] allowedConditions =
                new[] {SearchCondition.Custom};

            private static readonly TypeConverter valueConverter =
                new BitComparisonValueConverter();

            private readonly string cssClass;
            /// <summary>
            /// This is the processor's cached map; the adapter only reads it and never changes it.
            /// </summary>
            private readonly IDictionary<int, string> flagDescriptions;
            private readonly FlagDescriptionsFilter flagFilter;
            private readonly string dialogTitleKey;
            private readonly string dialogDescriptionKey;

            public FlagSearchEditorAdapter(string cssClass,
                IDictionary<int, string> flagDescritions,
                FlagDescriptionsFilter flagFilter,
                string dialogTitleKey, string dialogDescriptionKey)
            {
                this.cssClass = cssClass;
                this.flagDescriptions = flagDescritions;
                this.flagFilter = flagFilter;
                this.dialogTitleKey = dialogTitleKey;
                this.dialogDescriptionKey = dialogDescriptionKey;
            }

            public string DialogTitle
            {
                get
                {
                    // Resolved on every read rather than stored.
                    return GlobalResourceRetriever.Instance.GetResource(dialogTitleKey);
                }
            }

            public string DialogDescription
            {
                get
                {
                    return GlobalResourceRetriever.Instance.GetResource(dialogDescriptionKey);
                }
            }

            #region IValueSearchAdapter Members

            public IList<SearchCondition> AllowedConditions
            {
                get { return allowedConditions; }
            }

            public TypeConverter ValueConverter
            {
                get { return valueConverter; }
            }

            public WebControl CreateEditor(ValueSearchContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                // Holds the localized names, not the resource keys.
                IDictionary<int, string> originalFlagDescriptions = GetFlagDescriptions();

                IDictionary<int, string> filteredFlagDescriptiors;
                
                if(flagFilter != null)
                {
                    // The filter works on a copy, so its changes never reach the cached map or
                    // other editors.
                    filteredFlagDescriptiors = new Dictionary<int, string>(originalFlagDescriptions);
                    flagFilter(filteredFlagDescriptiors, context);
                }
                else
                {
                    // Without a filter, the resolved descriptions are passed as they are.
                    filteredFlagDescriptiors = originalFlagDescriptions;
                }

                // The editor receives the localized and, when a filter exists, narrowed
                // descriptions.
                FlagSearchEditor editor = new FlagSearchEditor(filteredFlagDescriptiors);

                editor.CssClass = cssClass;
                editor.DialogTitle = DialogTitle;
                editor.DialogDescription = DialogDescription;

                return editor;
            }

            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                FlagSearchEditor propEditor =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<FlagSearchEditor>(editor);
                BitComparisonValue val = propEditor.ComparisonValue;

                // When both masks are zero, no bit is constrained and no criterion is returned;
                // SetFlags 4 with ResetFlags 0 is still returned.
                if ((val.ResetFlags == 0) && (val.SetFlags == 0))
                    return null;

                return val;
            }

            public void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                BitComparisonValue val =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<BitComparisonValue>(value);

                FlagSearchEditor propEditor =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<FlagSearchEditor>(editor);

                propEditor.ComparisonValue = val;
            }

            #endregion

            public IDictionary<int, string> GetFlagDescriptions()
            {
                // Builds a new dictionary on each call, with the same keys mapped to localized
                // text, so callers may change the result freely.
                IDictionary<int, string> result = new Dictionary<int, string>(flagDescriptions.Count);

                foreach (KeyValuePair<int, string> pair in flagDescriptions)
                {
                    result[pair.Key] = GlobalResourceRetriever.Instance.GetResource(pair.Value);
                }

                return result;
            }
        }

        private class FlagPropertyViewerAdapter : ValueViewerAdapter
        {
            /// <summary>
            /// Fixed CSS class for the panel that wraps the flag list.
            /// </summary>
            private const string ViewerCssClass = "flagsPropsViewer";

            private IDictionary<int, string> flagDescriptions;

            public FlagPropertyViewerAdapter(IDictionary<int, string> flagDescriptions)
            {
                this.flagDescriptions = flagDescriptions;
            }

            protected override WebControl CreateViewerForNotNullValue(ValueViewContext context,
                object value, KeyValueConfigurationCollection configParameters)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The result is HTML markup; its text parts are encoded before LiteralControl
                // writes them out as they are.
                string displayValue = ConvertValueToDisplayString(value);

                Panel panel = new Panel();
                panel.CssClass = ViewerCssClass;
                panel.Controls.Add(new LiteralControl(displayValue));
                return panel;
            }

            private string ConvertValueToDisplayString(object value)
            {
                try
                {
                    // Unboxing succeeds for a boxed int; for other values, such as a string, it
                    // throws and the catch shows the encoded ToString text instead.
                    int intValue = (int)value;

                    return ConvertValueToDisplayString(intValue);
                }
                catch (Exception)
                {
                    return HttpUtility.HtmlEncode(value.ToString());
                }
            }

            private string ConvertValueToDisplayString(int value)
            {
                StringBuilder builder = new StringBuilder();

                builder.Append("<ul>");

                bool someFlagsSet = false;

                foreach (KeyValuePair<int, string> pair in flagDescriptions)
                {
                    // Every bit of a key must be set: value 6 lists keys 2 and 4, but key 3 does
                    // not match because bit 1 is clear.
                    if ((value & pair.Key) == pair.Key)
                    {
                        builder.Append("<li>");

                        // Each matched key is resolved to localized text and HTML-encoded before
                        // it goes into the list.
                        builder.Append(HttpUtility.HtmlEncode(GlobalResourceRetriever.Instance.GetResource(pair.Value)));

                        builder.Append("</li>");

                        someFlagsSet = true;
                    }
                }

                builder.Append("</ul>");

                // When no flag matches, an empty string is returned rather than an empty list
                // element.
                if (!someFlagsSet)
                {
                    return string.Empty;
                }

                return builder.ToString();
            }
        }
    }
}
