using System;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents the "Send SMS" home page action.
	/// </summary>
	public class SendSmsHomeAction : TargetObjectHomeAction
	{
		#region Private fields

		private string defaultText;
		private bool forceUseDefaultText;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="SendSmsHomeAction"/> class.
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
		public SendSmsHomeAction(SendSmsHomeActionElement actionElement, IHttpContext context)
			: base(actionElement, context)
		{
			if (actionElement == null)
				throw new ArgumentNullException("actionElement");

			// Both values are copied from the element once, at construction.
			this.defaultText = (actionElement).DefaultText;
			this.forceUseDefaultText = (actionElement).ForceUseDefaultText;
		}


		internal SendSmsHomeAction(
			Guid id,
			string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
		}

		#endregion

		#region Public members

		public override string HomePageLinkConfirmation
		{
			get
			{
				// Confirmation is shown only when both the recipient and the text are fixed, so
				// the link can send without further input.
				if (this.TargetObjectSelectionInfo.IsObjectAutoSelected && this.ForceUseDefaultText)
					return this.Confirmation;
				else
					return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/SendSmsHomeActionControl.ascx"; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				return this.AllowMultipleSelection
					? Strings.SelectUsersToSendSms
					: Strings.SelectUserToSendSms;
			}
		}

		/// <summary>
		/// Gets or sets the predefined SMS message text.
		/// </summary>
		/// <value>A <see cref="string"/>.</value>
		public string DefaultText
		{
			get { return this.defaultText; }
			set { this.defaultText = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to override the <see cref="DefaultText"/>.
		/// </summary>
		/// <value><see langword="true"/> if <see cref="DefaultText"/> should always be used,
		/// <para><see langword="false"/> if the user can change the text.</para>
		/// </value>
		public bool ForceUseDefaultText
		{
			get { return this.forceUseDefaultText; }
			set { this.forceUseDefaultText = value; }
		}

		#endregion
		#region Protected members

		/// <summary>
		/// SMS targets are restricted to user objects.
		/// </summary>
		protected override string GetActionSpecificSearchObjectFilter()
		{
			return FilterBuilder.CreateObjectTypesFilter(
				new string[] { "user" });
		}

		#endregion
	}
}
