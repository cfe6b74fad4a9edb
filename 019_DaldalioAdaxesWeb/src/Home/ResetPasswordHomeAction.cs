using System;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents the "Reset Password" home page action.
	/// </summary>
	public class ResetPasswordHomeAction : TargetObjectHomeAction
	{
		#region Private fields

		private ResetPasswordParametersElement customConfigurationParameters;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="ResetPasswordHomeAction"/> class.
		/// </summary>
		/// <param name="actionElement">The config element of the home page action.</param>
		/// <param name="context">The current HTTP context wrapper object.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="actionElement"/> == <see langword="null"/></para>
		/// <para>-or-</para>
		/// <para><paramref name="context"/> == <see langword="null"/></para>
		/// </exception>
		/// <exception cref="AdsiException">
		/// <para>An AD error occured while performing the operation.</para>
		/// </exception>
		/// <exception cref="ComException">
		/// <para>A COM component failed to create an instance of some class.</para>
		/// </exception>
		public ResetPasswordHomeAction(ResetPasswordHomeActionElement actionElement, IHttpContext context)
			: base(actionElement, context)
		{
			// The base constructor is not relied on here; the element is read on the next lines.
			if (actionElement == null)
				throw new ArgumentNullException("actionElement");

			//use custom config file only if default parameters are not used
			ResetPasswordHomeActionParametersElement parameters = actionElement.Parameters;
			// Null parameters and UseDefault both leave customConfigurationParameters null,
			// meaning defaults apply.
			if (parameters != null && !parameters.UseDefault)
			{
				this.customConfigurationParameters = parameters;
			}
		}


		internal ResetPasswordHomeAction(
			Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
		}

		#endregion

		#region Public members

		public override string ControlPath
		{
			get { return "~/Home/UserControls/ResetPasswordHomeActionControl.ascx"; }
		}

		/// <summary>
		/// This action never asks for confirmation from the home page link.
		/// </summary>
		public override string HomePageLinkConfirmation
		{
			get { return null; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				return this.AllowMultipleSelection
					? Strings.SelectUsersToResetPassword
					: Strings.SelectUserToResetPassword;
			}
		}
		#endregion

		#region Protected members

		/// <summary>
		/// Only user objects can have their password reset through this action.
		/// </summary>
		protected override string GetActionSpecificSearchObjectFilter()
		{
			return FilterBuilder.CreateObjectTypesFilter(
				new string[] { "user" });
		}

		#endregion

		#region Internal members

		/// <summary>
		/// Gets the custom configuration element if the default configuration file is not used. For default parameters it returns null.
		/// </summary>
		public ResetPasswordParametersElement CustomConfigurationParameters
        {
			get { return this.customConfigurationParameters; }
        }

		#endregion
	}
}
