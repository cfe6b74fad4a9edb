using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	/// <summary>
	/// Represents the 'Add Selected to Group' operation.
	/// </summary>
	public class AddToGroupGridViewOperation: SelectMembershipGridViewOperation
	{
		#region -- Constructors --

		/// <summary>
		/// Initializes a new instance of the <see cref="AddToGroupGridViewOperation"/> class.
		/// </summary>
		/// <param name="context">Http context</param>
		public AddToGroupGridViewOperation(IHttpContext context)
			:base(context)
		{
		}
		#endregion

		#region -- Protected properties --
		/// <summary>
		/// Gets the membership information type displayed.
		/// </summary>
		/// <value>The type of the membership.</value>
		protected override MembershipInfoType MembershipType
		{
			get { return MembershipInfoType.MemberOf; }
		}
		#endregion

		#region -- Protected methods --

		/// <summary>
		/// Builds the filter from config.
		/// </summary>
		/// <returns>Built filter if exists, null otherwise.</returns>
		protected override string BuildFilterFromConfig()
		{
			// Any other parameters type yields null, so no filter is added from configuration.
			var cfg = ConfigurationParameters
				as DirectoryObjectMemberOfOperationParametersElement;
			if (cfg != null)
			{
				// filter by operation object types ?
				DirectoryObjectMemberOfParametersElement cfgMemberOf = cfg.Parameters;
				// When the member-of parameters are disabled the method falls through to return
				// null as well.
				if (cfgMemberOf.Enabled)
				{
					// filter by operation object types
					MemberFilterSelection selection = cfgMemberOf.FilterSelection;

					// build filter string from ldap filter
					string asFilter = null;
					// The LDAP filter is applied when either the Ldap or the Unknown (older settings: both)
					// flag is set in the selection.
					if ((selection & MemberFilterSelection.Ldap) != 0 ||
						(selection & MemberFilterSelection.Unknown) != 0)
					{
						// Value references in the configured filter are resolved against the
						// current user before the filter is used.
						asFilter = ValueReferenceUtils.ResolveOnCurrentUser(
							cfgMemberOf.LdapFilter, Context, true);
					}

					// build filter string for group type
					string byFilter = null;
					if ((selection & MemberFilterSelection.Selected) != 0 ||
						(selection & MemberFilterSelection.Unknown) != 0)
					{
						SearchGroupScopes scope = cfgMemberOf.GroupScope;
						SearchGroupTypes type = cfgMemberOf.GroupType;
						// Zero scope and zero type mean no group-type restriction, so byFilter
						// stays null.
						if (scope != 0 || type != 0)
						{
							var groupTypeCmpValue = new GroupTypeComparisonValue(scope, type);
							byFilter = groupTypeCmpValue.ToSearchFilter("groupType");
						}
					}

					// build common filter based on the plugin configuration
					if (!string.IsNullOrEmpty(asFilter) || !string.IsNullOrEmpty(byFilter))
						return FilterBuilder.CombineWithAnd(asFilter, byFilter);
					
					// Filtering was enabled but produced no clause, so a filter that can match
					// nothing is returned and no group is offered.
					return FilterBuilder.CreateNegation("(objectClass=*)");
				}
			}
			// Null means no extra filter is built from configuration.
			return null;
		}

		/// <summary>
		/// Creates the executor.
		/// </summary>
		/// <returns>New <see cref="AddToGroupOperationExecutor"/> instance over <see cref="SelectMembershipGridViewOperation.SelectedObjectPaths"/> collection.</returns>
		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{
			return new AddToGroupOperationExecutor(SelectedObjectPaths);
		}

		/// <summary>
		/// Core logic of the adjusting of the UI associated with the operation.
		/// </summary>
		/// <param name="gridViewContext">Context information for adjusting UI associated with this operation.</param>
		/// <exception cref="ArgumentNullException">Context is null.</exception>
		protected override void AdjustUI(GridViewOperationAdjustUIContext gridViewContext)
		{
			if (gridViewContext == null)
				throw new ArgumentNullException("gridViewContext");

			// The base adjustment runs first, so the checks below can only hide the operation,
			// never show it again.
			base.AdjustUI(gridViewContext);

			//Should be possible to add at least one object as member
			if (!gridViewContext.IsAnyObjectOfTypeFetched(
				ParentGridView, new string[] { "user", "inetOrgPerson", "group", "computer", "contact" }))
			{
				// None of the fetched rows is a user, inetOrgPerson, group, computer or contact,
				// so nothing could become a member.
				Visible = false;
				return;
			}

			if (!gridViewContext.CanAnyObjectBeAddedAsMember())
				Visible = false;
		}
		#endregion
	}
}
