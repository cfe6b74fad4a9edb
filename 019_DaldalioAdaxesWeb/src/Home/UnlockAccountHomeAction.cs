using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Reports;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents the "Unlock Account" home page action.
	/// </summary>
	public class UnlockAccountHomeAction : TargetObjectSimpleHomeAction
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="UnlockAccountHomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">The config element of the home page action.</param>
		/// <param name="context">The current HTTP context wrapper object.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="actionElement"/> == <see langword="null"/>
		/// <para>-or-</para>
		/// <paramref name="context"/> == <see langword="null"/>
		/// </exception>
		/// <exception cref="AdsiException">
		/// <para>An AD error occured while performing the operation.</para>
		/// </exception>
		/// <exception cref="ComException">
		/// <para>A COM component failed to create an instance of some class.</para>
		/// </exception>
		public UnlockAccountHomeAction(UnlockAccountHomeActionElement actionElement, IHttpContext context)
			: base(actionElement, context)
		{
		}


		internal UnlockAccountHomeAction(
			Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
		}

		#endregion

		#region Public members

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				return this.AllowMultipleSelection
					? Strings.SelectUsersToUnlock
					: Strings.SelectUserToUnlock;
			}
		}
		#endregion

		#region Protected members

		protected override string GetActionSpecificSearchObjectFilter()
		{
			// LDAP filter for locked users
			StringBuilder filter = new StringBuilder("(&");
			// All of these terms are ANDed: person users of the normal account type whose
			// lockoutTime is present and non-zero.
			filter.Append(FilterBuilder.Create("objectCategory", "person"));
			filter.Append(FilterBuilder.Create("objectClass", "user"));
			// Bitwise match on sAMAccountType against the normal user account type value.
			filter.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
			// Presence is tested first because an account that was never locked out has no
			// lockoutTime value at all.
			filter.Append("(" + "lockoutTime" + "=*)");
			// A lockoutTime of 0 means the lockout has been cleared, so those accounts are
			// excluded.
			filter.Append(FilterBuilder.CreateNegation("(" + "lockoutTime" + "=0)"));
			filter.Append(")");
			return filter.ToString();
		}

		protected override AsyncFilterBuilder GetActionSpecificAsyncSearchObjectFilterBuilder(
			BuildSelectObjectFilterContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// The asynchronous search reuses the locked-out users report builder, limited to the
			// base object path in the context.
			LockedOutUsersReportAsyncFilterBuilder builder =
				new LockedOutUsersReportAsyncFilterBuilder(context.BaseObjectPath,
				context.HttpContext);
			return builder;
		}

		public override OperationResult Execute(IAdmTop targetObject)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			string newPasswordString;
			// The password output of UnlockAccount is not used by this action.
			return AdsiHelper.UnlockAccount(targetObject, out newPasswordString);
		}
		#endregion
	}
}
