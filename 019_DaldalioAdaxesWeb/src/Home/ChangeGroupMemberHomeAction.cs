using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using IAdsiServer = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;


namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// A common ancestor class for the actions changing group memberships
	/// </summary>
	public abstract class ChangeGroupMemberHomeAction : TargetObjectHomeAction
	{
		#region Fields
		private GroupSelectionInfo groupSelectionInfo;
		#endregion


		#region Abstract & Virtual
		/// <summary>
		/// Title shown above the group picker; each subclass words it for how many objects and
		/// groups may be picked.
		/// </summary>
		public abstract string SelectGroupControlTitle { get; }

		/// <summary>
		/// An error message to display when no groups are available to select for the selected target objects
		/// </summary>
		protected abstract string NoGroupsForObjectsErrorMessage { get; }
		/// <summary>
		/// An error message to display when no groups are available to select for the selected target object
		/// </summary>
		protected abstract string NoGroupsForObjectErrorMessage { get; }

		/// <summary>
		/// Applies the action to one target object and one group; callers repeat it for each pair
		/// chosen.
		/// </summary>
		public abstract OperationResult Execute(IAdmGroup group,
			string targetObjectPath);
		#endregion Abstract & Virtual


		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeGroupMemberHomeAction"/> class.
		/// </summary>
		/// <param name="id">Action ID.</param>
		/// <param name="name">Action name.</param>
		/// <param name="targetObjectSelectionInfo">A <see cref="TargetObjectSelectionInfo"/> structure
		/// that describes how target objects must be selected.</param>
		/// <param name="groupSelectionInfo">A <see cref="GroupSelectionInfo"/> structure that
		/// describes group selection parameters.</param>
		protected ChangeGroupMemberHomeAction(
			Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo,
			GroupSelectionInfo groupSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
			if (groupSelectionInfo == null)
				throw new ArgumentNullException("groupSelectionInfo");

			this.groupSelectionInfo = groupSelectionInfo;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeGroupMemberHomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">An action element from the Web.config,
		/// that describes the action and its parameters.</param>
		/// <param name="context">The current HTTP context.</param>
		protected ChangeGroupMemberHomeAction(
			ChangeGroupMemberHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{
			if (actionElement == null)
				throw new ArgumentNullException("actionElement");

			this.groupSelectionInfo =
				new GroupSelectionInfo(actionElement.GroupSelectionInfo, context);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// A confirmation is asked only when nothing is left for the user to choose: the target is
		/// auto-selected and the group is forced by configuration.
		/// </summary>
		public override string HomePageLinkConfirmation
		{
			get
			{
				if (TargetObjectSelectionInfo.IsObjectAutoSelected &&
					GroupSelectionInfo.ForcedSelectedGroupPath != null)
				{
					return Confirmation;
				}

				return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/ChangeGroupMemberHomeActionControl.ascx"; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Throws InvalidTargetObjectException when no group under the base container matches the
		/// filter built for these targets, so the user never reaches an empty group picker.
		/// </summary>
		public override void ValidateTargetObjects(IList<string> targetObjectPaths, IHttpContext context)
		{
			if (targetObjectPaths == null)
				throw new ArgumentNullException("targetObjectPaths");

			if (context == null)
				throw new ArgumentNullException("context");

			DirectoryObjectSearcher groupSearcher =
				new DirectoryObjectSearcher(GroupSelectionInfo.BaseContainerPath, context);
			// Only whether at least one group exists matters, so one hit is enough.
			groupSearcher.SizeLimit = 1;
			groupSearcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			groupSearcher.SearchFilter = BuildSelectGroupSearchFilter(targetObjectPaths, context);
			groupSearcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			// "1.1" is the LDAP request for no attributes; only the count of hits is used.
			groupSearcher.SetPropertiesToLoad(new string[] { "1.1" });

			if (groupSearcher.ExecuteSearch().Count == 0)
			{
				string errorMessage;

				// With several targets no single name fits the message, so the generic text is
				// used; with one target its full name fills the template.
				if (targetObjectPaths.Count > 1)
				{
					errorMessage = NoGroupsForObjectsErrorMessage;
				}
				else
				{
					string targetName = AdsiHelper.GetObjectFullName(new AdsPath(targetObjectPaths[0]));
					errorMessage = string.Format(CultureInfo.CurrentCulture, NoGroupsForObjectErrorMessage, targetName);
				}

				throw new InvalidTargetObjectException(errorMessage);
			}
		}

		public GroupSelectionInfo GroupSelectionInfo
		{
			get { return groupSelectionInfo; }
		}

		/// <summary>
		/// Joins the subclass filter with the configured group filter; the result is used both for
		/// validation and for the group picker, so the two agree.
		/// </summary>
		public string BuildSelectGroupSearchFilter(
			IList<string> targetObjectPaths,
			IHttpContext context)
		{
			if (targetObjectPaths == null)
				throw new ArgumentNullException("targetObjectPaths");

			if (context == null)
				throw new ArgumentNullException("context");

			string actionSpecificSearchGroupFilter = GetActionSpecificSearchGroupFilter(targetObjectPaths, context);

			return GroupSelectionInfo.BuildSearchFilter(actionSpecificSearchGroupFilter);
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Returns LDAP filter for search of groups in the obtained context.
		/// </summary>
		/// <param name="targetObjectPaths">A list of paths to the target objects.</param>
		/// <param name="context">The current HTTP context.</param>
		/// <returns>LDAP filter.</returns>
		protected virtual string GetActionSpecificSearchGroupFilter(
			IList<string> targetObjectPaths,
			IHttpContext context)
		{
			// Null means no extra restriction beyond the configured group filter.
			return null;
		}
		#endregion
	}
}
