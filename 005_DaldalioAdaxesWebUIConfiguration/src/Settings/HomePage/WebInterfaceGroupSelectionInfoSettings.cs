/*
 * Holds an editable copy of the home-page group selection options, kept apart from the
 * configuration element it is bound to. A caller binds an element through ConfigurationObject,
 * calls Load to copy its eight values into the properties, edits them, then uses IsModified to
 * compare and Save to write them back. Save creates a fresh element if none was bound. CopyTo
 * passes the eight values to another instance of this class without sharing the element.
 */
using System;
using WebConfiguration = Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceGroupSelectionInfoSettings : WebInterfaceSettingsImpl
    {
        #region fields

        /// <summary>
        /// The bound configuration element; the properties below are a working copy of its values.
        /// It stays null until ConfigurationObject is set or Save creates one.
        /// </summary>
        WebConfiguration.Home.GroupSelectionInfoElement _groupSelectionInfoElement;

        GroupSelectionType _selectionType;
        string _forcedSelectedGroupDN;
        bool _allowMultipleSelection;
        string _baseContainerDN;
        SearchGroupScopes _groupScope;
        SearchGroupTypes _groupType;
        string _ldapFilter;

        #endregion

        public WebInterfaceGroupSelectionInfoSettings(string configurationType)
            : base(configurationType)
        {
        }

        #region properties

        public GroupSelectionType SelectionType
        {
            get { return _selectionType; }
            set { _selectionType = value; }
        }

        public string ForcedSelectedGroupDn
        {
            get { return _forcedSelectedGroupDN; }
            set { _forcedSelectedGroupDN = value; }
        }

        public bool AllowMultipleSelection
        {
            get { return _allowMultipleSelection; }
            set { _allowMultipleSelection = value; }
        }

        public string BaseContainerDN
        {
            get { return _baseContainerDN; }
            set { _baseContainerDN = value; }
        }

        public SearchGroupScopes GroupScope
        {
            get { return _groupScope; }
            set { _groupScope = value; }
        }

        public SearchGroupTypes GroupType
        {
            get { return _groupType; }
            set { _groupType = value; }
        }

        public string LdapFilter
        {
            get { return _ldapFilter; }
            set { _ldapFilter = value; }
        }

        public bool AutoStartSearch { get; set; }

        #endregion

        #region Public methods

        #region WebInterfaceSettings
        
        /// <summary>
        /// Get/Set work object
        /// </summary>
        public override object ConfigurationObject
        {
            get { return _groupSelectionInfoElement; }
            set
            {
                // The 'as' cast yields null both for null and for an object of any other type, so
                // both cases reach the helper call below.
                _groupSelectionInfoElement = value as WebConfiguration.Home.GroupSelectionInfoElement;

                if (_groupSelectionInfoElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebConfiguration.Home.GroupSelectionInfoElement));
                }
            }
        }

        /// <summary>
        /// Indicates whether a settings was modified.
        /// </summary>
        /// <returns>if settings modified TRUE, otherwise FALSE</returns>
        public override bool IsModified()
        {
            // With no element bound there is nothing to compare against, so the settings count as
            // modified, and Save then creates and fills a new element.
            if (_groupSelectionInfoElement == null)
            {
                return true;
            }

            // Each value is compared in turn and the first difference decides. The forced group DN
            // is compared ignoring case, while the base container DN and LDAP filter are compared
            // exactly. So "CN=Admins,DC=corp" against a stored "cn=admins,dc=corp" is not a change
            // for the forced DN but would be one for the base container DN.
            return this.SelectionType != _groupSelectionInfoElement.SelectionType
                || !StringComparer.OrdinalIgnoreCase.Equals(this.ForcedSelectedGroupDn, _groupSelectionInfoElement.ForcedSelectedGroupDN)
                || this.AllowMultipleSelection != _groupSelectionInfoElement.AllowMultipleSelection
                || !StringComparer.Ordinal.Equals(this.BaseContainerDN, _groupSelectionInfoElement.BaseContainerDN)
                || this.GroupScope != _groupSelectionInfoElement.GroupScope
                || this.GroupType != _groupSelectionInfoElement.GroupType
                || !StringComparer.Ordinal.Equals(this.LdapFilter, _groupSelectionInfoElement.LdapFilter)
                || this.AutoStartSearch != _groupSelectionInfoElement.AutoStartSearch;
        }

        /// <summary>
        /// Load Settings
        /// </summary>
        public override void Load()
        {
            // Load reads from the bound element, so ConfigurationObject must be set first; the
            // element goes to the null-check helper before any field is read.
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(_groupSelectionInfoElement);

            this.SelectionType = _groupSelectionInfoElement.SelectionType;
            this.ForcedSelectedGroupDn = _groupSelectionInfoElement.ForcedSelectedGroupDN;
            this.AllowMultipleSelection = _groupSelectionInfoElement.AllowMultipleSelection;
            this.BaseContainerDN = _groupSelectionInfoElement.BaseContainerDN;
            this.GroupScope = _groupSelectionInfoElement.GroupScope;
            this.GroupType = _groupSelectionInfoElement.GroupType;
            this.LdapFilter = _groupSelectionInfoElement.LdapFilter;
            this.AutoStartSearch = _groupSelectionInfoElement.AutoStartSearch;
        }

        /// <summary>
        /// Save Settings
        /// </summary>
        public override void Save()
        {
            // Saving without a bound element starts from a new element, which then becomes the one
            // ConfigurationObject returns.
            if (_groupSelectionInfoElement == null)
            {
                _groupSelectionInfoElement = new WebConfiguration.Home.GroupSelectionInfoElement();
            }

            // Writes back the same eight values that Load reads and IsModified compares,
            // overwriting what the element held.
            _groupSelectionInfoElement.SelectionType = this.SelectionType;
            _groupSelectionInfoElement.ForcedSelectedGroupDN = this.ForcedSelectedGroupDn;
            _groupSelectionInfoElement.AllowMultipleSelection = this.AllowMultipleSelection;
            _groupSelectionInfoElement.BaseContainerDN = this.BaseContainerDN;
            _groupSelectionInfoElement.GroupScope = this.GroupScope;
            _groupSelectionInfoElement.GroupType = this.GroupType;
            _groupSelectionInfoElement.LdapFilter = this.LdapFilter;
            _groupSelectionInfoElement.AutoStartSearch = this.AutoStartSearch;
        }

        public override void CopyTo(object copy)
        {
            // Copying into a null target or an object of another type does nothing. Only the eight
            // values are copied, and the target keeps its own bound element.
            WebInterfaceGroupSelectionInfoSettings to = copy as WebInterfaceGroupSelectionInfoSettings;

            if (to == null)
            {
                return;
            }

            to.SelectionType = this.SelectionType;
            to.ForcedSelectedGroupDn = this.ForcedSelectedGroupDn;
            to.AllowMultipleSelection = this.AllowMultipleSelection;
            to.BaseContainerDN = this.BaseContainerDN;
            to.GroupScope = this.GroupScope;
            to.GroupType = this.GroupType;
            to.LdapFilter = this.LdapFilter;
            to.AutoStartSearch = this.AutoStartSearch;
        }

        #endregion

        #endregion
    }
}
