/*
 * Settings wrappers for the parameters of directory-object member operations. The base class
 * accepts any OperationParametersBaseElement, but it loads, saves and copies nothing and never
 * reports a change. WebInterfaceMembersOperationParametersSettings owns a nested
 * WebInterfaceMembersParametersSettings. It forwards binding, loading, saving, copying and change
 * checks to that nested object, handing it the Parameters element of its own element. The nested
 * class holds the four member filter values and does the actual reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Operation settings.
	/// </summary>
	internal class WebInterfaceOperationParametersSettings : WebInterfaceSettingsImpl
	{
	    /// <summary>
	    /// Stays null until ConfigurationObject is assigned a matching element.
	    /// </summary>
	    private OperationParametersBaseElement configurationObject;

        public WebInterfaceOperationParametersSettings(string configurationType)
            : base(configurationType)
        {
        }

	    public override object ConfigurationObject
	    {
	        get { return configurationObject; }
	        set
	        {
	            configurationObject = value as OperationParametersBaseElement;
	            if (configurationObject != null)
	                return;
	            ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof (OperationParametersBaseElement));
	        }
	    }

	    #region Ovverides of WebInterfaceSettingsImpl

	    public override bool IsModified()
	    {
	        // There is nothing to compare at this level; subclasses start their own checks from
	        // this false.
	        return false;
	    }

	    public override void Load()
	    {
	    }

	    public override void Save()
	    {
	    }

	    public override void CopyTo(object copy)
	    {
	        // Nothing is copied, so a matching type changes nothing either.
	        WebInterfaceOperationParametersSettings copySettings = copy as WebInterfaceOperationParametersSettings;
            if (copySettings == null)
                return;
	        
	    }
	    #endregion
	}
    /// <summary>
    /// Members operation settings.
    /// </summary>
    internal sealed class WebInterfaceMembersOperationParametersSettings : WebInterfaceOperationParametersSettings
	{
	    /// <summary>
	    /// Separate from the base's private field; only this class's own members use it.
	    /// </summary>
	    private DirectoryObjectMembersOperationParametersElement configurationObject;

	    /// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
        public WebInterfaceMembersOperationParametersSettings(string configurationType) : base(configurationType)
		{
            // Created up front, so Parameters is not null unless replaced through its setter.
            Parameters = new WebInterfaceMembersParametersSettings(configurationType);
		}

	    internal WebInterfaceMembersParametersSettings Parameters { get; set; }

	    public override object ConfigurationObject
	    {
	        get { return configurationObject; }
	        set
	        {
	            configurationObject = value as DirectoryObjectMembersOperationParametersElement;
	            if (configurationObject == null)
	            {
	                ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
	                    typeof (DirectoryObjectMembersOperationParametersElement));
	            }
	            // Binds the nested settings to the element's Parameters; this must happen before
	            // Load or IsModified use them.
	            Parameters.ConfigurationObject = configurationObject.Parameters;
	        }
	    }

        public override void ResetToDefault()
        {
            // Every reset replaces the default with a fresh element before the base applies it.
            DefaultConfigurationObject = new DirectoryObjectMembersOperationParametersElement();
            base.ResetToDefault();
        }

	    #region Ovverides of WebInterfaceSettingsImpl

        public override bool IsModified()
        {
            // Only the nested values are compared; this class holds no values of its own.
            if (Parameters.IsModified())
                return true;
            return false;
        }

        public override void Load()
	    {
	        Parameters.Load();
	    }

	    public override void Save()
	    {
	        // With no bound element, Save creates one with Parameters filled in, so the nested
	        // settings always have a target; they are rebound on every save.
	        if (configurationObject == null)
	        {
	            configurationObject = new DirectoryObjectMembersOperationParametersElement();
                if (configurationObject.Parameters == null)
                {
                    configurationObject.Parameters = new DirectoryObjectMembersParametersElement();
                }
	        }
	        Parameters.ConfigurationObject = configurationObject.Parameters;
	        Parameters.Save();
	    }

	    public override void CopyTo(object copy)
	    {
	        WebInterfaceMembersOperationParametersSettings copySettings = copy as WebInterfaceMembersOperationParametersSettings;
            if (copySettings == null)
                return;
	        // A copy target without nested settings gets new ones for the same configuration type
	        // before receiving the values.
	        if (copySettings.Parameters == null)
                copySettings.Parameters = new WebInterfaceMembersParametersSettings(ConfigurationType);
	        Parameters.CopyTo(copySettings.Parameters);
	    }

	    #endregion
	}

    /// <summary>
    /// Web Interface Operation parameter settings
    /// </summary>
    internal sealed class WebInterfaceMembersParametersSettings : WebInterfaceOperationParametersSettings
    {
        private DirectoryObjectMembersParametersElement configurationObject;

        public WebInterfaceMembersParametersSettings(string configurationType) : base(configurationType)
            {
            }

        /// <summary>
        /// Edited values: filled by Load, written by Save, compared by IsModified.
        /// </summary>
        internal bool Enabled { set; get; }
        internal SearchObjectTypes ObjectType { set; get; }
        internal string LdapFilter { set; get; }
        internal MemberFilterSelection FilterSelection { set; get; }

        public override object ConfigurationObject
        {
            get { return configurationObject; }
            set
            {
                configurationObject = value as DirectoryObjectMembersParametersElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof (DirectoryObjectMembersParametersElement));
                }
            }
        }

        public override void CopyTo(object copy)
        {
            // A direct cast, so a non-matching object throws InvalidCastException and null throws
            // NullReferenceException at the first assignment; base.CopyTo is not called.
            var copySettings = (WebInterfaceMembersParametersSettings) copy;
            copySettings.Enabled = Enabled;
            copySettings.ObjectType = ObjectType;
            copySettings.LdapFilter = LdapFilter;
            copySettings.FilterSelection = FilterSelection;
        }

        public override void ResetToDefault()
        {
            // Unlike the parent class, an existing default is kept and a new one is created only
            // when none exists.
            if (DefaultConfigurationObject == null)
                DefaultConfigurationObject = new DirectoryObjectMembersParametersElement();
            base.ResetToDefault();
        }

        public override bool IsModified()
        {
            // The base always returns false, so the result rests on the four comparisons below;
            // LdapFilter uses string equality, so null and empty count as different.
            if (base.IsModified())
                return true;
            if (Enabled != configurationObject.Enabled)
                return true;
            if (ObjectType != configurationObject.ObjectType)
                return true;
            if (LdapFilter != configurationObject.LdapFilter)
                return true;
            // A differing FilterSelection is reported as a change.
            if (FilterSelection != configurationObject.FilterSelection)
            {
                if (FilterSelection == MemberFilterSelection.Ldap &&
                    configurationObject.FilterSelection == MemberFilterSelection.Ldap)
                    return false;
                return true;
            }
            return false;
        }

        public override void Load()
        {
            // base.Load does nothing; the element must already be bound through
            // ConfigurationObject.
            base.Load();
            Enabled = configurationObject.Enabled;
            ObjectType = configurationObject.ObjectType;
            LdapFilter = configurationObject.LdapFilter;
            FilterSelection = configurationObject.FilterSelection;
        }

        public override void Save()
        {
            // Binds a new element through the setter when none is bound; the next check covers the
            // setter leaving the field null.
            if (configurationObject == null)
                ConfigurationObject = new DirectoryObjectMembersParametersElement();
            if (configurationObject == null)
            {
                ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof (DirectoryObjectMembersParametersElement));
            }
            // base.Save does nothing; the four values are then written to the bound element.
            base.Save();
            configurationObject.Enabled = Enabled;
            configurationObject.ObjectType = ObjectType;
            configurationObject.LdapFilter = LdapFilter;
            configurationObject.FilterSelection = FilterSelection;
        }
    }
}
