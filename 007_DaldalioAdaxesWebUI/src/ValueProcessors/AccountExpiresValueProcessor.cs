/*
 * Supplies the viewer, editor and search pieces for an account expiration timestamp, on top of the
 * timestamp processor base. The viewer shows a set value as the short date of the day before it,
 * and shows the localized Never string when no value is set. Search does not take free input: it
 * offers a fixed tree of preset TimeStampSearchValue options. BuildItems builds that tree, and the
 * same tree feeds both the server-side select control and the client script parameters, so both
 * sides list the same option strings. A posted option string is parsed back with
 * TimeStampSearchValue.TryParse and matched to an option by comparing it with each item's stored
 * ToString text.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using ArgumentNullException = System.ArgumentNullException;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Value processor for the account expiration date.
    /// </summary>
    public class AccountExpiresValueProcessor : TimeStampValueProcessor
    {
        #region Classes

        /// <summary>
        /// Changes only how a set value and an unset value are worded; everything else comes from
        /// the timestamp viewer base.
        /// </summary>
        private class AccountExpiresViewerAdapter : TimeStampViewerAdapter
        {
            #region Methods - Protected

            protected override string FormatDateTimeValue(DateTime value)
            {
                // Drops the time and steps back one day before formatting. A value at any time on
                // day D is shown as the short date of day D minus one, in the current culture.
                value = value.Date.AddDays(-1);
                return value.ToString("d", CultureInfo.CurrentCulture);
            }

            protected override string GetUnspecifiedDisplayValue()
            {
                // Returned for the unspecified case instead of an empty string.
                return global::Resources.Strings.Never;
            }

            #endregion
        }

        private class AccountExpirationEditorAdapter : TimeStampEditorAdapter
        {
            #region Methods - Public

            /// <summary>
            /// The context is checked but not otherwise read. Each call returns a new
            /// AccountExpirationEditor, and this adapter applies no CSS class or options to it.
            /// </summary>
            public override WebControl CreateEditor(ValueEditContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                return new AccountExpirationEditor();
            }

            #endregion
        }

        /// <summary>
        /// Exposes Custom as its only condition, so the chosen preset TimeStampSearchValue is the
        /// whole search input and no separate comparison operator is picked.
        /// </summary>
        private class AccountExpiresSearchEditorAdapter : IValueSearchAdapter
        {
            private readonly string cssClass;
            /// <summary>
            /// Static and returned as-is from AllowedConditions, so every caller gets the same
            /// array object.
            /// </summary>
            private static readonly SearchCondition[] allowedConditions = 
                new[] { SearchCondition.Custom };
            /// <summary>
            /// One converter instance is shared by all adapters through ValueConverter.
            /// </summary>
            private static readonly TimeStampSearchValueConverter valueConverter
                = new TimeStampSearchValueConverter();

            #region .ctor

            public AccountExpiresSearchEditorAdapter(string cssClass)
            {
                this.cssClass = cssClass;
            }
            #endregion

            #region IValueSearchAdapter Members

            public IList<SearchCondition> AllowedConditions
            {
                get
                {
                    return allowedConditions;
                }
            }

            public TypeConverter ValueConverter
            {
                get
                {
                    return valueConverter;
                }
            }

            /// <summary>
            /// Each editor gets a newly built item tree and the CSS class given to the constructor;
            /// the search context is not read.
            /// </summary>
            public WebControl CreateEditor(ValueSearchContext context)
            {
                return new AccountExpiresSearchEditor()
                        {
                            CssClass = cssClass,
                            Items = BuildItems()
                        };
            }
            /// <summary>
            /// Returns whatever SelectedValue holds after LoadPostData or SetValue has run on the
            /// editor.
            /// </summary>
            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                var accountExpiresSearchEditor = editor.EnsureParemeterIsCorrectType<AccountExpiresSearchEditor>();
                return accountExpiresSearchEditor.SelectedValue;
            }

            /// <summary>
            /// Both arguments are required: a null value throws instead of clearing the selection.
            /// </summary>
            public void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                var accountExpiresSearchEditor = editor.EnsureParemeterIsCorrectType<AccountExpiresSearchEditor>();
                var timeStampSearchValue = value.EnsureParemeterIsCorrectType<TimeStampSearchValue>();
                accountExpiresSearchEditor.SelectedValue = timeStampSearchValue;
            }

            #endregion

            #region Internal implementation

            /// <summary>
            /// Public and static so that CreateClientScriptParameters can send the client script
            /// the same option list this server control renders. The result has three plain options
            /// (Never, AlreadyExpired, NotExpired), followed by two optgroup items: WillExpire with
            /// 8 children and Expired with 7. A group item is added only when its dictionary is
            /// non-empty.
            /// </summary>
            public static AccountExpiresSearchEditorItem[] BuildItems()
            {
                var items = new List<AccountExpiresSearchEditorItem>();

                items.Add(new AccountExpiresSearchEditorItem(

                    new TimeStampSearchValue(true, null, null),
                    ValueProcessorStrings.Never
                ));

                items.Add(new AccountExpiresSearchEditorItem(
                    new TimeStampSearchValue(false, null, 0),
                    ValueProcessorStrings.AlreadyExpired
                ));

                items.Add(
                    new AccountExpiresSearchEditorItem(
                        new TimeStampSearchValue(true, 0, null),
                        ValueProcessorStrings.NotExpired
                    ));

                var epiresGroup = CreateWillExpireItems();
                
                if (epiresGroup.Count > 0)
                {
                    items.Add(CreateGroupItem(ValueProcessorStrings.WillExpire, epiresGroup));
                }

                var expiredGroup = CreateExpiredItems();

                if (expiredGroup.Count > 0)
                {
                    items.Add(CreateGroupItem(ValueProcessorStrings.Expired, expiredGroup));
                }

                return items.ToArray();
            }

            /// <summary>
            /// Builds the "will expire" presets, 8 in total: a one-day entry, one "within N days"
            /// entry for each of 7, 30, 60, 90, 120 and 180, and a final open-ended entry. For
            /// example, days = 30 gives the key TimeStampSearchValue(false, 0, 30) with
            /// WithinDaysTemplate formatted with 30. Dictionary.Add throws on a duplicate key, so
            /// every generated value must be distinct under TimeStampSearchValue equality.
            /// </summary>
            private static Dictionary<TimeStampSearchValue, string> CreateWillExpireItems()
            {
                var generatedValues = new Dictionary<TimeStampSearchValue, string>();

                var value = new TimeStampSearchValue(false, 0, 1);
                var text = ValueProcessorStrings.WithinOneDay;

                generatedValues.Add(value, text);

                // Changing this array changes both the rendered select and the client-side list,
                // because both come from BuildItems.
                var groups = new int[] {7, 30, 60, 90, 120, 180};

                foreach (int days in groups)
                {
                    value = new TimeStampSearchValue(false, 0, days);

                    text = String.Format(
                        CultureInfo.CurrentCulture,
                        ValueProcessorStrings.WithinDaysTemplate,
                        days);

                    generatedValues.Add(value, text);
                }

                // Unlike the bounded entries above, this last entry puts 180 in the second
                // argument and null in the third.
                value = new TimeStampSearchValue(false, 180, null);
                text = String.Format(
                    CultureInfo.CurrentCulture,
                    ValueProcessorStrings.WithinMoreThenDaysTemplate,
                    180);
                generatedValues.Add(value, text);

                return generatedValues;
            }

            /// <summary>
            /// Builds the "expired" presets, 7 in total. The first is a last-week entry keyed
            /// (false, -7, 0). Then there is one "more than N days ago" entry per value in groups,
            /// keyed (false, null, -N); for N = 60 the key is (false, null, -60).
            /// </summary>
            private static Dictionary<TimeStampSearchValue, string> CreateExpiredItems()
            {
                var generatedValues = new Dictionary<TimeStampSearchValue, string>();

                var value = new TimeStampSearchValue(false, -7, 0);
                var text = ValueProcessorStrings.DuringLastWeek;

                generatedValues.Add(value, text);

                var groups = new int[] { 7, 30, 60, 90, 120, 180 };

                foreach (int days in groups)
                {
                    value = new TimeStampSearchValue(false, null, -days);

                    text = String.Format(
                        CultureInfo.CurrentCulture,
                        ValueProcessorStrings.MoreThenDaysAgoTemplate,
                        days);

                    generatedValues.Add(value, text);
                }

                return generatedValues;
            }

            /// <summary>
            /// Turns each dictionary pair into a leaf item, whose Value is the key's ToString and
            /// whose Text is the label. It then wraps the leaves in a group item that has Text and
            /// ChildItems but leaves Value null. The children follow the dictionary's enumeration
            /// order.
            /// </summary>
            private static AccountExpiresSearchEditorItem CreateGroupItem(string title,
                Dictionary<TimeStampSearchValue, string> items)
            {
                var generatedGroupItems = new List<AccountExpiresSearchEditorItem>(items.Count);

                foreach (var item in items)
                {
                    generatedGroupItems.Add(
                        new AccountExpiresSearchEditorItem(item.Key, item.Value)
                    );
                }
                return new AccountExpiresSearchEditorItem(title, generatedGroupItems.ToArray());
            }

            #endregion
        }

        /// <summary>
        /// Renders one HTML select element and receives the posted choice through
        /// IPostBackDataHandler. The selected value and the item tree are kept in plain fields, set
        /// by the adapter or by LoadPostData.
        /// </summary>
        private class AccountExpiresSearchEditor : WebControl, IPostBackDataHandler
        {
            /// <summary>
            /// Reads the posted string under this control's key and hands it to TryParse. Whatever
            /// TryParse writes to the out field becomes the selection, and the method then returns
            /// true.
            /// </summary>
            public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(postDataKey, "postDataKey");

                if (postCollection == null)
                {
                    throw new ArgumentNullException("postCollection");
                }

                var selectedValue = postCollection.Get(postDataKey);

                TimeStampSearchValue.TryParse(selectedValue, out this.selectedValue);

                return true;
            }

            public void RaisePostDataChangedEvent() { }

            protected override HtmlTextWriterTag TagKey
            {
                get
                {
                    return HtmlTextWriterTag.Select;
                }
            }

            protected override void AddAttributesToRender(HtmlTextWriter writer)
            {
                // Naming the select with UniqueID makes the browser post the choice under the key
                // ASP.NET uses to route post data to this control's LoadPostData.
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                base.AddAttributesToRender(writer);
            }

            protected override void RenderContents(HtmlTextWriter writer)
            {
                if (writer == null)
                {
                    throw new ArgumentNullException("writer");
                }

                // With no items, an empty select is rendered.
                if (Items == null)
                {
                    return;
                }

                // An item with null ChildItems renders as a plain option. Any item that has a
                // ChildItems array, even an empty one, goes to RenderOptionGroup, which skips
                // empty groups entirely.
                foreach (var item in Items)
                {
                    if (item.ChildItems == null)
                    {
                        RenderOption(item, writer);
                    }
                    else
                    {
                        RenderOptionGroup(item, writer);
                    }
                }
            }

            private TimeStampSearchValue selectedValue;
            private AccountExpiresSearchEditorItem[] items;

            public TimeStampSearchValue SelectedValue
            {
                get { return this.selectedValue; }
                set { this.selectedValue = value; }
            }

            public AccountExpiresSearchEditorItem[] Items
            {
                get { return this.items; }
                set { this.items = value; }
            }

            private void RenderOptionGroup(AccountExpiresSearchEditorItem groupItem, HtmlTextWriter writer)
            {
                if (groupItem.ChildItems == null
                        || groupItem.ChildItems.Length == 0)
                {
                    return;
                }

                // Passing true HTML-encodes the group title inside the label attribute.
                writer.AddAttribute("label", groupItem.Text, true);
                writer.RenderBeginTag("optgroup");

                foreach (var groupItemNested in groupItem.ChildItems)
                {
                    RenderOption(groupItemNested, writer);
                }

                writer.RenderEndTag();
            }

            private void RenderOption(AccountExpiresSearchEditorItem item, HtmlTextWriter writer)
            {
                // An option gets the selected attribute when its Value equals the current
                // selection's ToString under ordinal comparison. For a choice to survive a
                // postback, ToString and TryParse must therefore round-trip exactly.
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value, true);

                if (StringComparer.Ordinal.Equals(item.Value, this.selectedValue.ToString()))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.Write(item.Text);
                writer.RenderEndTag();
            }
        }

        /// <summary>
        /// Node of the option tree: a leaf carries Value and Text, while a group carries Text and
        /// ChildItems and leaves Value null.
        /// </summary>
        private class AccountExpiresSearchEditorItem
        {
            public string Value;
            public string Text;
            public AccountExpiresSearchEditorItem[] ChildItems;

            public AccountExpiresSearchEditorItem(TimeStampSearchValue value, string text)
            {
                this.Value = value.ToString();
                this.Text = text;
            }

            public AccountExpiresSearchEditorItem(string text, AccountExpiresSearchEditorItem[] childItems)
            {
                this.Text = text;
                this.ChildItems = childItems;
            }
        }

        #endregion

        #region Consts

        /// <summary>
        /// The same class name goes to the search adapter and to the client script parameters, so
        /// the server-rendered and client-side editors share it.
        /// </summary>
        private const string searchEditorCssClass = "valueEditor";
        #endregion

        #region ValueProcessor Members

        protected override string ClientScriptTypeName
        {
            get
            {
                return "Daldalio.Adaxes.AccountExpiresValueProcessor";
            }
        }

        /// <summary>
        /// Adds two entries to the dictionary the base returns; under the IDictionary contract, Add
        /// throws if the base already holds either key.
        /// </summary>
        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            var clientParameters =
                base.CreateClientScriptParameters();

            clientParameters.Add("searchEditorCssClass", searchEditorCssClass);
            clientParameters.Add("searchEditorItems",
                AccountExpiresSearchEditorAdapter.BuildItems());
            return clientParameters;
        }

        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new AccountExpiresViewerAdapter();
        }

        /// <summary>
        /// A new adapter is created on every call.
        /// </summary>
        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            var adapter = new AccountExpirationEditorAdapter();
            return adapter;
        }

        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            // A new adapter per call, carrying the shared CSS class constant that is also sent to
            // the client script.
            var adapter = new AccountExpiresSearchEditorAdapter(searchEditorCssClass);
            return adapter;
        }

        #endregion
    }
}
