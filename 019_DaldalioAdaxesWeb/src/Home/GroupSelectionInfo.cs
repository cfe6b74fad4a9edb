/*
 * Holds how a home action picks groups. Either one group is fixed in configuration, or a search is
 * set up with a base container, a group scope and type, an extra LDAP filter, multi-select and
 * auto-start. The configuration constructor fills in one mode only. A fixed group leaves the
 * search fields at their defaults, and a search setup leaves ForcedSelectedGroupPath null.
 * BuildSearchFilter combines the group category, the group-type condition, the configured filter
 * and a caller's action-specific filter into one AND clause.
 */
using System;
using System.Configuration;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	public sealed class GroupSelectionInfo
	{
		#region Fields

		private AdsPath forcedSelectedGroupPath;

		private bool allowMultipleSelection;

		private AdsPath baseContainerPath;

		private GroupTypeComparisonValue groupTypeComparisonValue;

		private string ldapFilter;

		private bool autoStartSearch;
		#endregion

		#region Ctors

		/// <summary>
		/// Fixed-group mode: only the path is set, and the search settings keep their defaults.
		/// </summary>
		public GroupSelectionInfo(AdsPath forcedSelectedGroupPath)
		{
			if (forcedSelectedGroupPath == null)
			{
				throw new ArgumentNullException("forcedSelectedGroupPath");
			}

			this.forcedSelectedGroupPath = forcedSelectedGroupPath;
		}

		/// <summary>
		/// Search mode with AutoStartSearch set to true.
		/// </summary>
		public GroupSelectionInfo(
			bool allowMultipleSelection,
			AdsPath baseContainerPath,
			GroupTypeComparisonValue groupTypeComparisonValue,
			string ldapFilter)
			: this(allowMultipleSelection, baseContainerPath, groupTypeComparisonValue, ldapFilter, true)
		{}

		/// <summary>
		/// No argument is checked here; a null base container or filter is kept as given.
		/// </summary>
		public GroupSelectionInfo(
			bool allowMultipleSelection,
			AdsPath baseContainerPath,
			GroupTypeComparisonValue groupTypeComparisonValue,
			string ldapFilter,
			bool autoStartSearch)
		{
			this.allowMultipleSelection = allowMultipleSelection;
			this.baseContainerPath = baseContainerPath;
			this.groupTypeComparisonValue = groupTypeComparisonValue;
			this.ldapFilter = ldapFilter;
			this.autoStartSearch = autoStartSearch;
		}

		public GroupSelectionInfo(GroupSelectionInfoElement configElement, IHttpContext context)
		{
			if (configElement == null)
			{
				throw new ArgumentNullException("configElement");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Fixed mode needs both the ForceUseSpecifiedGroup type and a non-empty DN. If the
			// type is forced but the DN is empty, the code falls through to search mode and uses
			// the other settings.
			if (configElement.SelectionType == GroupSelectionType.ForceUseSpecifiedGroup
					&& !string.IsNullOrEmpty(configElement.ForcedSelectedGroupDN))
			{
				IAdmTop forcedSelectedGroup = HomeActionsHelper.ResolveDNAsAdmObject(configElement.ForcedSelectedGroupDN, context);

				// The path is stored before the type check so that the error message can show the
				// object's full name.
				this.forcedSelectedGroupPath = new AdsPath(forcedSelectedGroup.ADsPath);
				// A DN that resolves to something other than a group is a configuration error.
				if (!(forcedSelectedGroup is IADsGroup))
				{
					string message = string.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorObjIsNotGroupTemplate,
						AdsiHelper.GetObjectFullName(this.forcedSelectedGroupPath));

					throw new ConfigurationErrorsException(message);
				}
			}
			else
			{
				this.allowMultipleSelection = configElement.AllowMultipleSelection;
				if (!string.IsNullOrEmpty(configElement.BaseContainerDN))
				{
					// An empty base DN leaves the path null.
					this.baseContainerPath = HomeActionsHelper.ResolveDN(configElement.BaseContainerDN, context);
				}

				this.groupTypeComparisonValue = new GroupTypeComparisonValue(configElement.GroupScope, configElement.GroupType);

				if (!string.IsNullOrEmpty(configElement.LdapFilter))
				{
					// Value references in the filter are resolved against the current request
					// context.
					this.ldapFilter = HomeActionsHelper.ResolveValueReferences(configElement.LdapFilter, context);
				}

				this.autoStartSearch = configElement.AutoStartSearch;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the forced selected group path.
		/// </summary>
		public AdsPath ForcedSelectedGroupPath
		{
			get { return forcedSelectedGroupPath; }
		}

		/// <summary>
		/// Gets a value indicating whether to allow multiple select.
		/// </summary>
		public bool AllowMultipleSelection
		{
			get { return allowMultipleSelection; }
		}

		/// <summary>
		/// Gets the base container path.
		/// </summary>
		public AdsPath BaseContainerPath
		{
			get { return baseContainerPath; }
		}

		/// <summary>
		/// Gets the group type comparison value.
		/// </summary>
		public GroupTypeComparisonValue GroupTypeComparisonValue
		{
			get { return groupTypeComparisonValue; }
		}

		/// <summary>
		/// Gets the LDAP filter.
		/// </summary>
		public string LdapFilter
		{
			get { return ldapFilter; }
		}

		/// <summary>
		/// Gets a value indicating whether to auto start search.
		/// </summary>
        public bool AutoStartSearch
		{
			get { return autoStartSearch; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The category and group-type conditions are always added; the two optional filters are
		/// appended only when non-empty. For example, LdapFilter "(cn=a*)" and an empty action
		/// filter give (&amp;&lt;category&gt;&lt;groupType&gt;(cn=a*)).
		/// </summary>
		public string BuildSearchFilter(string actionSpecificFilter)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("(&");

			builder.Append(FilterBuilder.Create(
				"objectCategory",
				"group"));

			builder.Append(GroupTypeComparisonValue.ToSearchFilter("groupType"));

			if (!string.IsNullOrEmpty(LdapFilter))
			{
				builder.Append(LdapFilter);
			}

			if (!string.IsNullOrEmpty(actionSpecificFilter))
			{
				builder.Append(actionSpecificFilter);
			}

			builder.Append(")");
			return builder.ToString();
		}

		#endregion
	}
}
