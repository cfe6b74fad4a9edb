/*
 * Editable form of a manage-group-membership home action's parameters: whether editing is allowed,
 * which member filters apply, the object types for the selected filter, and an LDAP filter string.
 * Load copies these from the bound element. When the stored filter selection is Unknown, Load
 * derives a selection from the other stored values. Save writes all four values back, creating an
 * element if none is bound. IsModified treats an unbound element or an Unknown stored selection as
 * modified, and compares ObjectType and LdapFilter only while their filter flag is set.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceManageGroupMembershipHomeActionParametersSettings : WebInterfaceSettingsImpl
    {
        #region Constructor

        /// <summary>
        /// Starts from the same values ResetToDefault sets, but assigns no default element.
        /// </summary>
        public WebInterfaceManageGroupMembershipHomeActionParametersSettings(string configurationType)
            : base(configurationType)
        {
            AllowEditing = true;

            FilterSelection = MemberFilterSelection.None;
            ObjectType = SearchObjectTypes.None;
            LdapFilter = string.Empty;
        }

        #endregion

        #region Override

        /// <summary>
        /// Typed bound element, set through the validating ConfigurationObject setter or created by
        /// Save.
        /// </summary>
        ManageGroupMembershipHomeActionParametersElement configurationObject = null;

        internal bool AllowEditing { get; set; }

        /// <summary>
        /// Flags value tested with Has, so Selected and Ldap can both be on at once.
        /// </summary>
        internal MemberFilterSelection FilterSelection { get; set; }

        /// <summary>
        /// Compared in IsModified only while FilterSelection has Selected.
        /// </summary>
        internal SearchObjectTypes ObjectType { get; set; }

        /// <summary>
        /// Compared only while FilterSelection has Ldap; starts as empty rather than null.
        /// </summary>
        internal string LdapFilter { get; set; }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                configurationObject = value as ManageGroupMembershipHomeActionParametersElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ManageGroupMembershipHomeActionParametersElement));
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Validates the type before handing the value to the base; the getter is inherited.
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                ManageGroupMembershipHomeActionParametersElement element = value as ManageGroupMembershipHomeActionParametersElement;

                if (element == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ManageGroupMembershipHomeActionParametersElement));
                }

                base.DefaultConfigurationObject = value;
            }
        }

        #endregion

        /// <summary>
        /// Example: stored Ldap with filter "(a)", edited Ldap with "(a)" and a changed ObjectType
        /// returns false, because ObjectType is ignored without Selected.
        /// </summary>
        public override bool IsModified()
        {
            if (configurationObject == null)
            {
                return true;
            }

            if (AllowEditing != configurationObject.AllowEditing)
            {
                return true;
            }

            // An Unknown stored selection always counts as a change, because Load replaces Unknown
            // with a derived selection.
            if (MemberFilterSelection.Unknown == configurationObject.FilterSelection)
            {
                return true;
            }

            if (FilterSelection != configurationObject.FilterSelection)
            {
                return true;
            }

            // Has tests for the flag bit, so each value matters only while its filter is switched
            // on.
            if (FilterSelection.Has(MemberFilterSelection.Selected) && ObjectType != configurationObject.ObjectType)
            {
                return true;
            }

            if (FilterSelection.Has(MemberFilterSelection.Ldap) && LdapFilter != configurationObject.LdapFilter)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Assigns a fresh default element through the validating setter and restores the
        /// constructor values; the bound element itself is left as it is.
        /// </summary>
        public override void ResetToDefault()
        {
            DefaultConfigurationObject = new ManageGroupMembershipHomeActionParametersElement();
            AllowEditing = true;
            FilterSelection = MemberFilterSelection.None;
            ObjectType = SearchObjectTypes.None;
            LdapFilter = string.Empty;
        }

        /// <summary>
        /// An unbound element goes to the throw helper and then InvalidOperationException, so
        /// ConfigurationObject must be set before Load.
        /// </summary>
        public override void Load()
        {
            if (configurationObject == null)
            {
                Utils.ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
                throw new InvalidOperationException();
            }

            AllowEditing = configurationObject.AllowEditing;
            LdapFilter = configurationObject.LdapFilter;
            ObjectType = configurationObject.ObjectType;

            // A selection is derived from the stored values. For example, LdapFilter "(cn=x)" with
            // ObjectType None yields Ldap only; an empty filter with a non-None type yields
            // Selected only; both empty yields None.
            if (configurationObject.FilterSelection == MemberFilterSelection.Unknown)
            {
                FilterSelection = MemberFilterSelection.None;

                if (!string.IsNullOrEmpty(LdapFilter))
                {
                    FilterSelection |= MemberFilterSelection.Ldap;
                }

                if (ObjectType != SearchObjectTypes.None)
                {
                    FilterSelection |= MemberFilterSelection.Selected;
                }
            }
            else
            {
                FilterSelection = configurationObject.FilterSelection;
            }
        }

        /// <summary>
        /// Creates the element in the field when none is bound. ObjectType and LdapFilter are
        /// written even while their flag is off, so their values are kept when the selection is
        /// toggled.
        /// </summary>
        public override void Save()
        {
            if (configurationObject == null)
            {
                configurationObject = new ManageGroupMembershipHomeActionParametersElement();
            }

            configurationObject.AllowEditing = AllowEditing;
            configurationObject.AllowEditing = AllowEditing;
            configurationObject.ObjectType = ObjectType;
            configurationObject.LdapFilter = LdapFilter;
            configurationObject.FilterSelection = FilterSelection;
        }

        /// <summary>
        /// Targets of another type are ignored; only the four edited values are copied.
        /// </summary>
        public override void CopyTo(object copy)
        {
            WebInterfaceManageGroupMembershipHomeActionParametersSettings setting = copy as WebInterfaceManageGroupMembershipHomeActionParametersSettings;

            if (setting == null)
            {
                return;
            }

            setting.AllowEditing = AllowEditing;
            setting.ObjectType = ObjectType;
            setting.LdapFilter = LdapFilter;
            setting.FilterSelection = FilterSelection;
        }

        /// <summary>
        /// Returns settings with a default element set and default values; nothing is bound until
        /// ConfigurationObject is assigned.
        /// </summary>
        internal static WebInterfaceManageGroupMembershipHomeActionParametersSettings CreateDefault(string configurationType)
        {
            WebInterfaceManageGroupMembershipHomeActionParametersSettings setting = new WebInterfaceManageGroupMembershipHomeActionParametersSettings(configurationType);
            setting.ResetToDefault();
            return setting;
        }
    }
}
