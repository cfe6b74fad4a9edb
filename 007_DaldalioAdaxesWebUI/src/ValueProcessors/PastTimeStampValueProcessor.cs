/*
 * Lets users search past timestamps by choosing an "N days ago" value from a drop-down, while
 * viewing and editing come from the base timestamp processor. The day counts given to the
 * constructor feed both the client-script parameters and the search adapter, which keeps its own
 * copy. The adapter offers only the Custom condition and builds one list item per distinct count,
 * showing -1 as "Never". It exchanges values as DaysAgoSearchValue objects and supplies its own
 * converter for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.TypedObject;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.ClientSide;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class PastTimeStampValueProcessor : TimeStampValueProcessor
    {
        /// <summary>
        /// A fixed class for the search drop-down, used both in the client parameters and on the
        /// server-side control.
        /// </summary>
        private const string searchEditorCssClass = "valueEditor";

        private int[] searchEditorPossibleValues;

        /// <summary>
        /// Calling with no arguments gives an empty array and therefore an empty drop-down; only an
        /// explicit null array is rejected.
        /// </summary>
        public PastTimeStampValueProcessor(params int[] searchEditorPossibleValues)
        {
            if (searchEditorPossibleValues == null)
            {
                throw new ArgumentNullException("searchEditorPossibleValues");
            }
            this.searchEditorPossibleValues = searchEditorPossibleValues;
        }

        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.PastTimeStampValueProcessor"; }
        }

        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            // Extends the base parameters instead of replacing them, so the base settings and
            // these search settings both reach the client script.
            IDictionary<string, object> parameters = base.CreateClientScriptParameters();
            parameters.Add("searchEditorCssClass", searchEditorCssClass);
            parameters.Add("searchEditorPossibleValue", searchEditorPossibleValues);
            return parameters;
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            return new DaysAgoSearchEditorAdapter(searchEditorCssClass, searchEditorPossibleValues);
        }

        private class DaysAgoSearchEditorAdapter : IValueSearchAdapter
        {
            /// <summary>
            /// Custom is the only condition, so the chosen day count forms the whole search
            /// criterion.
            /// </summary>
            private static readonly SearchCondition[] allowedConditions = new SearchCondition[] { SearchCondition.Custom };
            private static readonly DaysAgoSearchValueConverter valueConverter = new DaysAgoSearchValueConverter();

            private readonly int[] possibleValues;
            private readonly string cssClass;

            public DaysAgoSearchEditorAdapter(string cssClass, ICollection<int> possibleValues)
            {
                this.cssClass = cssClass;
                // Copying into a private array keeps the adapter unaffected by later changes to
                // the caller's collection.
                this.possibleValues = new int[possibleValues.Count];
                possibleValues.CopyTo(this.possibleValues, 0);
            }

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
                
                DropDownList dropDownEditor = new DropDownList();
                dropDownEditor.CssClass = cssClass;

                Dictionary<string, string> dataSource = new Dictionary<string, string>(possibleValues.Length);
                for (int i = 0 ; i < possibleValues.Length ; ++i)
                {
                    int daysAgo = possibleValues[i];
                    // Keys use the invariant culture so they match the strings that GetValue
                    // parses and SetValue produces, while display text uses the current culture.
                    string key = daysAgo.ToString(CultureInfo.InvariantCulture);
                    string value;
                    // -1 gets the "Never" label. Any other count fills the template; for example,
                    // 30 gives the key "30" and the template text with "30" in it.
                    if (daysAgo == -1)
                    {
                        value = Strings.Never;
                    }
                    else
                    {
                        value = string.Format(CultureInfo.CurrentCulture, ClientStrings.DaysAgoTemplate,
                            daysAgo.ToString(CultureInfo.CurrentCulture));
                    }

                    // Duplicate counts are skipped, so the first label for each key is kept; the
                    // values 7, 30, 7 produce two items.
                    if (!dataSource.ContainsKey(key))
                    {
                        dataSource.Add(key, value);
                    }
                }

                dropDownEditor.DataValueField = "Key";
                dropDownEditor.DataTextField = "Value";
                dropDownEditor.DataSource = dataSource;
                dropDownEditor.DataBind();

                return dropDownEditor;
            }

            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }
                DropDownList dropDownEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<DropDownList>(editor);

                int value;
                // A selection that does not parse, such as the empty string from a list with no
                // items, becomes 0 days.
                if (!Int32.TryParse(dropDownEditor.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    value = 0;
                }
                return new DaysAgoSearchValue(value);
            }

            public void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }
                DaysAgoSearchValue daysAgoSearchValue = ValueProcessorHelper.EnsureParemeterIsCorrectType<DaysAgoSearchValue>(value);
                DropDownList dropDownEditor = ValueProcessorHelper.EnsureParemeterIsCorrectType<DropDownList>(editor);
                
                // Formatted with the invariant culture to match the item keys built in
                // CreateEditor; for example, DaysAgo 30 selects the item keyed "30".
                dropDownEditor.SelectedValue = daysAgoSearchValue.DaysAgo.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
