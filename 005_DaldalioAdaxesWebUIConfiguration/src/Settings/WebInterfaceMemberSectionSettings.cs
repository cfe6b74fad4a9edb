/*
 * Keeps the settings of a members section: whether editing is allowed and how members are
 * filtered, by object type, by an LDAP filter, or both, chosen through FilterSelection flags. It
 * follows the member-of section logic, with a single ObjectType in place of group scope and type.
 * Load resolves an Unknown FilterSelection from the stored values, IsModified compares only the
 * values the flags make active, and Save writes all values back. ConfigurationObject must be bound
 * before Load, while Save creates and binds a new element when none is set.
 */
using System;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	using Web = Daldalio.Adaxes.Web.Configuration;

	/// <summary>
	/// Represents the settings of the Members section.
	/// </summary>
	internal class WebInterfaceMemberSectionSettings : WebInterfaceSectionSettings
	{
		Web.ManageDirectory.DirectoryObjectMemberSectionElement configElement;

		internal bool AllowEditing { get; set; }
		internal Web.ManageDirectory.MemberFilterSelection FilterSelection { get; set; }
		internal string LdapFilter { get; set; }
		internal SearchObjectTypes ObjectType { get; set; }

		public WebInterfaceMemberSectionSettings(string configurationType)
			: base(configurationType)
		{
			AllowEditing = true;
			FilterSelection = Web.ManageDirectory.MemberFilterSelection.None;
			ObjectType = SearchObjectTypes.None;
			LdapFilter = string.Empty;
		}

		public override object ConfigurationObject
		{
			get { return configElement; }
			set
			{
				configElement = value as Web.ManageDirectory.DirectoryObjectMemberSectionElement;
                if (configElement == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(Web.ManageDirectory.DirectoryObjectMemberSectionElement));
                }

				base.ConfigurationObject = value;
			}
		}

		/// <summary>
		/// Checks whether the settings have been modified.
		/// </summary>
		public override bool IsModified()
		{
            // An unbound instance counts as modified, which leads to Save creating the element.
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

			// An element marked Unknown is always a modification, so a save replaces it with
			// explicit flags.
			if (Web.ManageDirectory.MemberFilterSelection.Unknown == configElement.FilterSelection)
			{
				return true;
			}

			if (FilterSelection != configElement.FilterSelection)
			{
				return true;
			}

			// ObjectType is compared only under Selected and LdapFilter only under Ldap; with Ldap
			// alone, for example, a changed ObjectType leaves the result false.
			if (FilterSelection.Has(Web.ManageDirectory.MemberFilterSelection.Selected) &&
				ObjectType != configElement.ObjectType)
			{
				return true;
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
			ObjectType = configElement.ObjectType;

			// The flags are worked out when the element says Unknown: a non-empty LdapFilter adds
			// Ldap, an ObjectType other than None adds Selected, and with neither the result stays
			// None.
			if (configElement.FilterSelection == Web.ManageDirectory.MemberFilterSelection.Unknown)
			{
				FilterSelection = Web.ManageDirectory.MemberFilterSelection.None;

				if (!string.IsNullOrEmpty(LdapFilter))
				{
					FilterSelection |= Web.ManageDirectory.MemberFilterSelection.Ldap;
				}

				if (SearchObjectTypes.None != ObjectType)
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
				configElement = new Web.ManageDirectory.DirectoryObjectMemberSectionElement();
                // Binds the base directly to the new element, since the field is already set here.
                base.ConfigurationObject = configElement;
            }

			// Every value is written whatever the flags, so a filter that is not in use keeps its
			// value.
			configElement.AllowEditing = AllowEditing;
			configElement.ObjectType = ObjectType;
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
			WebInterfaceMemberSectionSettings copySettings = copy as WebInterfaceMemberSectionSettings;

            if (copySettings == null)
            {
				return;
			}

			copySettings.AllowEditing = this.AllowEditing;
			copySettings.ObjectType = this.ObjectType;
			copySettings.LdapFilter = this.LdapFilter;
			copySettings.FilterSelection = this.FilterSelection;

			base.CopyTo(copy);
		}
	}
}
