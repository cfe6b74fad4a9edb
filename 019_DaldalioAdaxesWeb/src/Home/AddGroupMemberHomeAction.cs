/*
 * Configures the add-to-group form of the shared group-membership action. It supplies the prompt
 * texts, a default set of object types to search and the error messages. It passes each chosen
 * group and target path to AdsiHelper.AddGroupMember. The base class validates targets by
 * searching for at least one selectable group, and shows the plural message when there are several
 * targets and the formatted template when there is one.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using IAdmService = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;


namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents an action that adds some objects to a group
	/// </summary>
	public class AddGroupMemberHomeAction : ChangeGroupMemberHomeAction
	{
		public AddGroupMemberHomeAction(Guid id, string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo,
			GroupSelectionInfo groupSelectionInfo)
			: base(id, name, targetObjectSelectionInfo, groupSelectionInfo)
		{
		}

		public AddGroupMemberHomeAction(AddGroupMemberHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{ }

		#region Overriden properties
		public override string SelectTargetObjectControlTitle
		{
			get
			{
				// The title depends on two things: whether one or many targets are allowed, and
				// whether the group is fixed by ForcedSelectedGroupPath or one or many groups may
				// be picked. For example, a single target, no forced group and several groups
				// allowed gives SelectObjectAddGroups.
				if (AllowMultipleSelection)
				{
					if (GroupSelectionInfo.ForcedSelectedGroupPath != null)
					{
						return Strings.SelectObjectsAddTheGroup;
					}
					else
					{
						if (GroupSelectionInfo.AllowMultipleSelection)
						{
							return Strings.SelectObjectsAddGroups;
						}
						else
						{
							return Strings.SelectObjectsAddGroup;
						}
					}
				}
				else
				{
					if (GroupSelectionInfo.ForcedSelectedGroupPath != null)
					{
						return Strings.SelectObjectAddTheGroup;
					}
					else
					{
						if (GroupSelectionInfo.AllowMultipleSelection)
						{
							return Strings.SelectObjectAddGroups;
						}
						else
						{
							return Strings.SelectObjectAddGroup;
						}
					}
				}
			}
		}
		#endregion

		#region Overriden methods

		protected override string GetActionSpecificSearchObjectFilter()
		{
			string[] allowedTypes = TargetObjectSelectionInfo.AllowedObjectTypes;

			// When no object types are configured, the search falls back to groups, users,
			// computers and contacts, combined by OR on objectCategory. Otherwise null is returned
			// and this action adds no type condition of its own.
			if (allowedTypes == null || allowedTypes.Length == 0)
			{
				return FilterBuilder.CombineWithOr("objectCategory", new string[] { "group", "user", "computer", "contact" });
			}

			return null;
		}
		#endregion

		#region ChangeGroupMemberHomeAction Members

		public override string SelectGroupControlTitle
		{
			get
			{
				if (AllowMultipleSelection)
				{
					if (GroupSelectionInfo.AllowMultipleSelection)
					{
						return Strings.SelectGroupsAddObjectsTo;
					}
					else
					{
						return Strings.SelectGroupAddObjectsTo;
					}
				}
				else
				{
					if (GroupSelectionInfo.AllowMultipleSelection)
					{
						return Strings.SelectGroupsAddObjectTo;
					}
					else
					{
						return Strings.SelectGroupAddObjectTo;
					}
				}
			}
		}

		protected override string NoGroupsForObjectsErrorMessage
		{
			get { return Strings.ErrorNoGroupsAddObjects; }
		}

		protected override string NoGroupsForObjectErrorMessage
		{
			// The base class fills this template with the full name of the single target through
			// string.Format.
			get { return Strings.ErrorNoGroupsAddObjectTemplate; }
		}

		public override OperationResult Execute(IAdmGroup group, string targetObjectPath)
		{
			return AdsiHelper.AddGroupMember(group, targetObjectPath, null);
		}

		#endregion
	}
}
