/*
 * Keeps the settings of a member-of section: whether editing is allowed and how groups are
 * filtered, by group scope and type, by an LDAP filter, or both, as chosen by FilterSelection
 * flags. Load reads the bound element, and when its FilterSelection is Unknown it works out the
 * flags from which filter values are set. IsModified compares only the values the current flags
 * make active, while Save writes every value back whatever the flags. By default the constructor
 * allows editing and leaves every filter empty.
 */
using System;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	using Web = Daldalio.Adaxes.Web.Configuration;

	/// <summary>
	/// Represents the settings of the "Member of" section.
	/// </summary>
	internal class WebInterfaceMemberOfSectionSettings : WebInterfaceSectionSettings
	{
		Web.ManageDirectory.DirectoryObjectMemberOfSectionElement configElement;

		internal bool AllowEditing { get; set; }
		internal Web.ManageDirectory.MemberFilterSelection FilterSelection { get; set; }
		internal SearchGroupScopes GroupScope { get; set; }
		internal SearchGroupTypes GroupType { get; set; }
		internal string LdapFilter { get; set; }

		public WebInterfaceMemberOfSectionSettings(string configurationType)
			: base(configurationType)
		{
			AllowEditing = true;
			FilterSelection = Web.ManageDirectory.MemberFilterSelection.None;
			GroupScope = SearchGroupScopes.None;
			GroupType = SearchGroupTypes.None;
			LdapFilter = string.Empty;
		}

		public override object ConfigurationObject
		{
			get { return configElement; }
			set
			{
				configElement = value as Web.ManageDirectory.DirectoryObjectMemberOfSectionElement;
                if (configElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.ManageDirectory.DirectoryObjectMemberOfSectionElement));
                    // Reached only if the helper returns, and it stops the setter from passing a
                    // null element on to the base.
                    throw new InvalidOperationException();
                }

				base.ConfigurationObject = value;
			}
		}

		/// <summary>
		/// Checks whether the settings have been modified.
		/// </summary>
		public override bool IsModified()
		{
            if (configElement == null)
            {
                return true;
            }

			if (base.IsModified())
			{
				return true;
			}

			if (AllowEditing != configElement.AllowEditing)
			{
				return true;
			}

			// An element still marked Unknown always counts as modified, so the next save replaces
			// it with explicit flags.
			if (Web.ManageDirectory.MemberFilterSelection.Unknown == configElement.FilterSelection)
			{
				return true;
			}

			if (FilterSelection != configElement.FilterSelection)
			{
				return true;
			}

			// Scope and type matter only when Selected is among the flags; with Ldap alone, a
			// different scope is ignored.
			if (FilterSelection.Has(Web.ManageDirectory.MemberFilterSelection.Selected))
			{
				if (GroupScope != configElement.GroupScope)
				{
					return true;
				}

				if (GroupType != configElement.GroupType)
				{
					return true;
				}
			}

			if (FilterSelection.Has(Web.ManageDirectory.MemberFilterSelection.Ldap) &&
				LdapFilter != configElement.LdapFilter)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Applies settings from configuration element.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(configElement);

			AllowEditing = configElement.AllowEditing;
			LdapFilter = configElement.LdapFilter;
			GroupScope = configElement.GroupScope;
			GroupType = configElement.GroupType;

			// Unknown is resolved from the stored values: a non-empty LdapFilter adds Ldap, and a
			// GroupScope or GroupType other than None adds Selected. For example, an empty filter
			// with a non-None GroupType gives Selected alone, both set gives Ldap | Selected, and
			// neither gives None.
			if (configElement.FilterSelection == Web.ManageDirectory.MemberFilterSelection.Unknown)
			{
				FilterSelection = Web.ManageDirectory.MemberFilterSelection.None;

				if (!string.IsNullOrEmpty(LdapFilter))
				{
					FilterSelection |= Web.ManageDirectory.MemberFilterSelection.Ldap;
				}

				if (SearchGroupScopes.None != GroupScope ||
					SearchGroupTypes.None != GroupType)
				{
					FilterSelection |= Web.ManageDirectory.MemberFilterSelection.Selected;
				}
			}
			else
			{
				FilterSelection = configElement.FilterSelection;
			}

			base.Load();
		}

		/// <summary>
		/// Applies settings to configuration element.
		/// </summary>
		public override void Save()
		{
            if (configElement == null)
            {
				configElement = new Web.ManageDirectory.DirectoryObjectMemberOfSectionElement();
				base.ConfigurationObject = configElement;
			}

			// Inactive filter values are saved as well, so they come back if their flag is turned
			// on again.
			configElement.AllowEditing = AllowEditing;
			configElement.GroupScope = GroupScope;
			configElement.GroupType = GroupType;
			configElement.LdapFilter = LdapFilter;
			configElement.FilterSelection = FilterSelection;

			base.Save();
		}

		/// <summary>
		/// Provides copy of the current settings instance.
		/// </summary>
		/// <param name="copy">Destination object.</param>
		public override void CopyTo(object copy)
		{
			WebInterfaceMemberOfSectionSettings copySettings = copy as WebInterfaceMemberOfSectionSettings;

            // A destination of another type is skipped and nothing is copied.
            if (copySettings == null)
            {
				return;
            }

			copySettings.AllowEditing = AllowEditing;
			copySettings.GroupScope = GroupScope;
			copySettings.GroupType = GroupType;
			copySettings.LdapFilter = LdapFilter;
			copySettings.FilterSelection = FilterSelection;

			base.CopyTo(copy);
		}
	}
}
