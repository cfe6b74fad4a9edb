/*
 * Home-page action that disables accounts: it adds its own clause to the target-object search, and
 * Execute disables the one chosen object through AdsiHelper.DisableAccount.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	public class DisableAccountHomeAction : TargetObjectSimpleHomeAction
	{
		public DisableAccountHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{}

		public DisableAccountHomeAction(
			DisableAccountHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{}

		#region Overriden methods

		protected override string GetActionSpecificSearchObjectFilter()
		{
			StringBuilder builder = new StringBuilder();
			// The result has the form (&A(!B)), and the caller joins it with the base search
			// filter.
			builder.Append("(&");

			// Bitwise-AND match of sAMAccountType against 0x30000000.
			builder.Append(FilterBuilder.CreateBitAndMatch(
				"sAMAccountType",
				0x30000000));
			// Leaves out accounts whose userAccountControl already has the account-disable flag
			// set, so they never appear as candidates.
			builder.Append(FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch(
				"userAccountControl",
				(int)Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)));

			builder.Append(")");
			return builder.ToString();
		}
		#endregion

		#region Overriden properties

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				// The title follows the base class's AllowMultipleSelection: plural when several
				// users can be chosen.
				return AllowMultipleSelection ?
					Strings.SelectUsersToDisable : Strings.SelectUserToDisable;
			}
		}
		#endregion

		#region Overrides of HomeAction

		public override OperationResult Execute(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

		    // The reason text from DisableAccount is dropped; only the OperationResult is
		    // returned.
		    string reason;
		    return AdsiHelper.DisableAccount(targetObject, out reason);
		}
		#endregion
	}
}
