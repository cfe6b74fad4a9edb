using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Search.Controls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Processes the groupType value. It is edited in the group type editor, searched by scope and
    /// type, and viewed as a localized description.
    /// </summary>
    public class GroupTypeValueProcessor : ValueProcessor
    {
        #region Private members

        private static readonly Type[] requiredScriptComponentTypes =
            new[] {typeof (GroupTypeSearchEditor)};

        private string searchEditorCssClass;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupTypeValueProcessor"/> class.
        /// </summary>
        /// <param name="searchEditorCssClass">Css Class of GroupTypeSearchEditor.</param>
        public GroupTypeValueProcessor(string searchEditorCssClass)
        {
            // No check is made here, so a null CSS class is sent to the client as is.
            this.searchEditorCssClass = searchEditorCssClass;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Server-side client value processor type name.
        /// </summary>
        protected override string ClientScriptTypeName
        {
            get { return "Daldalio.Adaxes.GroupTypeValueProcessor"; }
        }

        /// <summary>
        /// Gets the types of client components required for correct work of the value processor.
        /// </summary>
        /// <value>Collection of client component types.</value>
        protected override ICollection<Type> RequiredScriptComponentTypes
        {
            get { return requiredScriptComponentTypes; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// When overridden in derived class, creates a dictionary 
        /// with client script parameters for a client side value processor.
        /// </summary>
        /// <returns>Dictionary of the client side parameters.</returns>
        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            return new Dictionary<string, object>
                       {
                           {"searchEditorCssClass", searchEditorCssClass}
                       };
        }


        /// <summary>
        /// When overridden in a derived class, creates a value editor adapter.
        /// </summary>
        /// <returns>An instance of a class that implements 
        /// the <see cref="IValueEditorAdapter"/>.</returns>
        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new GroupTypeEditorAdapter();
        }

        /// <summary>
        /// When overridden in a derived class, 
        /// creates the search adapter instance.
        /// </summary>
        /// <returns>An instance of a class that implements 
        /// the <see cref="IValueSearchAdapter"/>.</returns>
        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            return new GroupTypeSearchEditorAdapter(searchEditorCssClass);
        }

        /// <summary>
        /// When overridden in a derived class, creates the 
        /// <see cref="IValueViewerAdapter"/> instance.
        /// </summary>
        /// <returns>An instance of a class that implements 
        /// the <see cref="IValueViewerAdapter"/>.</returns>
        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new GroupTypeViewerAdapter();
        }

        #endregion

        #region Private Nested Types

        /// <summary>
        /// Builds a label such as the localized "Global" plus "Security" inserted into
        /// GroupTypeTemplate.
        /// </summary>
        private class GroupTypeViewerAdapter : LabelAdapter
        {
            /// <summary>
            /// Converts value to its string representation.
            /// </summary>
            /// <param name="context">Converter context.</param>
            /// <param name="value">Value.</param>
            /// <returns>
            /// Converted value string representation.
            /// </returns>
            protected override string ConvertValueToDisplayString(
                ValueViewContext context, object value)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                if (value == null)
                {
                    // A missing value shows as empty text, not as the template.
                    return string.Empty;
                }

                string typeString = "";
                // The value is assumed to be a boxed int or enum. Anything else throws here.
                ADS_GROUP_TYPE_ENUM type = (ADS_GROUP_TYPE_ENUM)value;

                // Only one scope is shown. If several scope bits are set, local is checked first,
                // then global, then universal. With no scope bit, the scope part stays empty.
                if ((type & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP) != 0)
                {
                    typeString = global::Resources.ManageDirectoryStrings.Local;
                }
                else if ((type & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
                {
                    typeString = global::Resources.ManageDirectoryStrings.Global;
                }
                else if ((type & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
                {
                    typeString = global::Resources.ManageDirectoryStrings.Universal;
                }

                // The security text is prefixed with a space. With no scope, the result begins
                // with that space.
                if ((type & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
                {
                    typeString += " " + global::Resources.ManageDirectoryStrings.Security;
                }

                return String.Format(CultureInfo.CurrentCulture,
                    global::Resources.ManageDirectoryStrings.GroupTypeTemplate, typeString);
            }
        }

        private class GroupTypeSearchEditorAdapter : IValueSearchAdapter
        {
            #region Private members

            private readonly string editorCssClass;
            /// <summary>
            /// Group search supports only the all-flags-set bit comparison.
            /// </summary>
            private static readonly SearchCondition[] allowedConditions =
                new[] { SearchCondition.Custom };
            private static GroupTypeComparisonValueConverter valueConverter =
                new GroupTypeComparisonValueConverter();

            #endregion

            #region Ctor

            /// <summary>
            /// Initializes a new instance of the 
            /// <see cref="GroupTypeSearchEditorAdapter"/> class.
            /// </summary>
            /// <param name="editorCssClass">Css class of editor.</param>
            public GroupTypeSearchEditorAdapter(string editorCssClass)
            {
                this.editorCssClass = editorCssClass;
            }

            #endregion

            #region IValueSearchAdapterMembers

            /// <summary>
            /// Gets the collection of conditions allowed 
            /// for the editor type.
            /// </summary>
            public IList<SearchCondition> AllowedConditions
            {
                get { return allowedConditions; }
            }

            /// <summary>
            /// Converter to/from serialized 
            /// to string representation.
            /// </summary>
            public TypeConverter ValueConverter
            {
                get { return valueConverter; }
            }

            /// <summary>
            /// Creates the search editor control.
            /// </summary>
            /// <returns>
            /// The search editor control.
            /// </returns>
            public WebControl CreateEditor(ValueSearchContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                GroupTypeSearchEditor editor =
                    new GroupTypeSearchEditor();

                editor.CssClass = editorCssClass;

                return editor;
            }

            /// <summary>
            /// Gets the value from the specified editor.
            /// </summary>
            /// <param name="editor">Edit control instance.</param>
            /// <returns>
            /// Value retrieved from the editor.
            /// </returns>
            public object GetValue(WebControl editor)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                GroupTypeSearchEditor propEditor =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<GroupTypeSearchEditor>(editor);
                GroupTypeComparisonValue val = propEditor.ComparisonValue;

                // When neither scope nor type is chosen, there is no condition, so null is
                // returned.
                if (val.GroupScope == SearchGroupScopes.None
                    && val.GroupType == SearchGroupTypes.None)
                    return null;

                return val;
            }

            /// <summary>
            /// Sets the value in the specified editor.
            /// </summary>
            /// <param name="editor">Edit control instance.</param>
            /// <param name="value">Value being set.</param>
            public void SetValue(WebControl editor, object value)
            {
                if (editor == null)
                {
                    throw new ArgumentNullException("editor");
                }

                GroupTypeComparisonValue val =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<GroupTypeComparisonValue>(value);

                GroupTypeSearchEditor propEditor =
                    ValueProcessorHelper.EnsureParemeterIsCorrectType<GroupTypeSearchEditor>(editor);
                propEditor.ComparisonValue = val;
            }

            #endregion

        }
        #endregion
    }
}
