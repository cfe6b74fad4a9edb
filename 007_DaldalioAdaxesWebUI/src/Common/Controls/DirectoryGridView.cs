using System;
using System.ComponentModel;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents a content of a certain directory container as a grid view.
    /// </summary>
    public class DirectoryGridView : DirectoryGridViewBase, IDirectoryGridView, ISearchDirectoryInfo
    {
        #region Nested Types
        
        /// <summary>
        /// Must be serializable because it is saved as control state across postbacks.
        /// </summary>
        [Serializable]
        private class DirectoryGridViewControlState : GridViewControlState
        {
            private string baseObjectPath;
            private string searchFilter;
            private ADS_SCOPEENUM searchScope;
            /// <summary>
            /// The search cookie is the paging cursor for the current search. It is only valid
            /// while the base path, filter and scope are unchanged.
            /// </summary>
            private byte[] searchCookie;
            
            public string BaseObjectPath
            {
                get { return baseObjectPath; }
                set { baseObjectPath = value; }
            }
            
            public string SearchFilter
            {
                get { return searchFilter; }
                set { searchFilter = value; }
            }
            
            public ADS_SCOPEENUM SearchScope
            {
                get { return searchScope; }
                set { searchScope = value; }
            }

            public byte[] SearchCookie
            {
                get { return searchCookie; }
                set { searchCookie = value; }
            }
        }        
        #endregion


        #region Fields
        private IAdmTop baseObject;
        private string baseObjectPath;
        private string searchFilter;
        private AsyncFilterBuilder searchFilterAsyncBuilder;
        private ADS_SCOPEENUM searchScope;
        private byte[] searchCookie;
        #endregion


        #region IDirectoryGridView Members
        IAdmTop IDirectoryGridView.BaseObject
        {
            get { return BaseObject; }
        }


        string IDirectoryGridView.BaseObjectPath
        {
            get { return BaseObjectPath; }
        }

        bool IDirectoryGridView.RetrieveWellKnownSidsObject
        {
            get { return RetrieveWellKnownSidsObject; }
        }
        

        string IDirectoryGridView.SearchFilter
        {
            get { return SearchFilter; }
            set { SearchFilter = value; }
        }

        AsyncFilterBuilder IDirectoryGridView.SearchFilterAsyncBuilder
        {
            get { return SearchFilterAsyncBuilder; }
            set { SearchFilterAsyncBuilder = value; }
        }
        

        ADS_SCOPEENUM IDirectoryGridView.SearchScope
        {
            get { return SearchScope;}
        }
        

        byte[] IDirectoryGridView.LoadSearchCookie()
        {
            return LoadSearchCookie();            
        }
        

        void IDirectoryGridView.SaveSearchCookie(byte[] value)
        {
            SaveSearchCookie(value);
        }
        #endregion


        #region ISearchDirectoryInfo Members
        bool ISearchDirectoryInfo.SearchInAllDomains
        {
            get
            {
                // A grid with neither a base object nor a base path searches all domains.
                return BaseObject == null && BaseObjectPath == null;
            }
        }
        
        string ISearchDirectoryInfo.BaseObjectPath
        {
            get
            {
                // A base object's own ADsPath takes precedence over the stored path string.
                return BaseObject != null ? BaseObject.ADsPath : BaseObjectPath;
            }
        }

        ADS_SCOPEENUM ISearchDirectoryInfo.Scope
        {
            // Search information always reports subtree scope, whatever the SearchScope property
            // holds.
            get { return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE; }
        }
        #endregion


        #region GridView Members

        /// <summary>
        /// Loads the control state previously saved by the
        /// <see cref="SaveControlState"/> method.
        /// </summary>
        /// <param name="savedState">The state object containing
        /// the control state to restore.</param>
        protected override void LoadControlState(object savedState)
        {
            base.LoadControlState(savedState);

            // The cast assumes the state was produced by SaveControlState, which relies on
            // CreateControlStateContainer returning this type.
            DirectoryGridViewControlState state =
                (DirectoryGridViewControlState)savedState;

            // The base object itself is not persisted, only its path; after a postback BaseObject
            // is null until it is set again.
            baseObjectPath = state.BaseObjectPath;
            searchCookie = state.SearchCookie;
            searchFilter = state.SearchFilter;
            searchScope = state.SearchScope;
        }


        /// <summary>
        /// Saves the control state of the current view. 
        /// </summary>
        /// <returns>
        /// State object that contans the state to save.
        /// </returns>
        protected override object SaveControlState()
        {
            // The cast relies on the override of CreateControlStateContainer, which makes the base
            // create this derived state type.
            DirectoryGridViewControlState state =
                (DirectoryGridViewControlState)base.SaveControlState();

            state.BaseObjectPath = baseObjectPath;
            state.SearchCookie = searchCookie;
            state.SearchFilter = searchFilter;
            state.SearchScope = searchScope;

            return state;
        }


        /// <summary>
        /// Resets the view to an initial state in which no controller has
        /// been initliazed yet.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // A reset discards the paging cursor so the next search starts from the beginning.
            searchCookie = null;
        }


        /// <summary>
        /// Creates a <see cref="Web.Common.Controls.GridViewPresenter"/>
        /// to be used by the current view.
        /// </summary>
        /// <returns>
        /// Target presenter instance.
        /// </returns>
        protected override GridViewPresenter CreatePresenter()
        {
            return new DirectoryGridViewPresenter(this);
        }

        internal override GridViewControlState CreateControlStateContainer()
        {
            return new DirectoryGridViewControlState();
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// Gets or sets the <see cref="BaseObject"/> instance
        /// associated with the current <see cref="DirectoryGridView"/>.
        /// </summary>
        /// <value>
        /// A reference to an instance of the class that implements
        /// <see cref="IAdmTop"/> interface.
        /// </value>
        public IAdmTop BaseObject
        {
            get { return baseObject; }
            set 
            {
                // The path is assigned first because the BaseObjectPath setter clears baseObject
                // when the path changes. Assigning in the reverse order would lose the object just
                // set.
                BaseObjectPath = value != null ? value.ADsPath : null;
                baseObject = value;
            }
        }

        /// <summary>
        /// Gets or sets an ADsPath of the underlying Directory object.
        /// </summary>
        public string BaseObjectPath
        {
            get { return baseObjectPath; }
            set 
            {                
                // An ordinal, case-sensitive comparison is used. A path that differs only in case
                // counts as a change and resets the cookie.
                if (!StringComparer.Ordinal.Equals(baseObjectPath, value))
                {
                    WereParametersChanged = true;
                    baseObjectPath = value;
                    baseObject = null;
                    // Changing the path invalidates the cached object and the paging cursor of the
                    // previous search.
                    searchCookie = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the
        /// WellKnownSidsContainer object should be retrieved along with
        /// the base object.
        /// </summary>
        /// <value>
        /// True if WellKnownSidsContainer object should bew retrieved,
        /// false otherwise.
        /// </value>
        [DefaultValue(false)]
        public bool RetrieveWellKnownSidsObject
        {
            get { return ViewStateAccessor.GetValue<bool>("RetrieveWellKnownSidsObject", false); }
            set { ViewStateAccessor.SetValue<bool>("RetrieveWellKnownSidsObject", value); }
        }

        /// <summary>
        /// Gets or sets an LDAP query string to use during the search.
        /// </summary>
        public string SearchFilter
        {
            get { return searchFilter; }
            set 
            {
                if (!StringComparer.Ordinal.Equals(
                    searchFilter, value))
                {
                    WereParametersChanged = true;
                    searchFilter = value;
                    // A new filter makes the saved cursor refer to a different result set, so it
                    // is dropped.
                    searchCookie = null;
                }                
            }
        }

        /// <summary>
        /// Gets or sets the filter builder to build an LDAP query.
        /// </summary>
        public AsyncFilterBuilder SearchFilterAsyncBuilder
        {
            get { return searchFilterAsyncBuilder; }
            set
            {
                // Compares by reference, and unlike the other search settings it does not clear
                // the search cookie.
                if (searchFilterAsyncBuilder != value)
                {
                    WereParametersChanged = true;
                    searchFilterAsyncBuilder = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the search scope.
        /// </summary>
        public ADS_SCOPEENUM SearchScope
        {
            get { return searchScope; }
            set
            {
                if (searchScope != value)
                {
                    WereParametersChanged = true;
                    searchScope = value;
                    // The scope changes the result set, so the paging cursor is reset.
                    searchCookie = null;
                }
            }
        } 
        #endregion


        #region Public Methods
        /// <summary>
        /// Loads the search cookie.
        /// </summary>
        /// <returns>
        /// The target cookie.
        /// </returns>
        public byte[] LoadSearchCookie()
        {
            return searchCookie;
        }

        /// <summary>
        /// Saves the search cookie.
        /// </summary>
        /// <param name="value">Search cookie to save.</param>
        public void SaveSearchCookie(byte[] value)
        {
            searchCookie = value;
        } 
        #endregion
    }
}
