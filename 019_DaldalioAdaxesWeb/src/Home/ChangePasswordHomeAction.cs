/*
 * Defines the password-change action. It always works on exactly one target, limits the object
 * search to the user object class and is shown through ChangePasswordHomeActionControl.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using IAdsiServer = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;


namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents an action that changes the password of a user
	/// </summary>
	public class ChangePasswordHomeAction : TargetObjectHomeAction
	{
		#region Constructor(s)
		public ChangePasswordHomeAction(ChangePasswordHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{ }

		/// <summary>
		/// Builds the action in code from the given values rather than from a configuration
		/// element.
		/// </summary>
		internal ChangePasswordHomeAction(Guid id, string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
		}
		#endregion

		#region Overriden properties
		public override string HomePageLinkConfirmation
		{
			get
			{
				// The home page link never asks for confirmation, even when the target is selected
				// automatically.
				return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/ChangePasswordHomeActionControl.ascx"; }
		}

		public override bool AllowMultipleSelection
		{
			get { return false; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get { return Strings.ChooseUserToChangePassword; }
		}
		#endregion

		#region Overriden methods
		protected override string GetActionSpecificSearchObjectFilter()
		{
			return FilterBuilder.Create("objectClass", "user");
		}
		#endregion
	}
}
