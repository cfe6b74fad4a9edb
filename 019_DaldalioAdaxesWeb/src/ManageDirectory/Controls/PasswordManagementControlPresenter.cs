/*
 * Shared base for password management presenters. It keeps a PasswordManagementInfo and hooks the
 * view's Init event, then shows or hides a custom message panel based on the text the subclass
 * returns from GetCustomMessage.
 */
using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	public abstract class PasswordManagementControlPresenter : Presenter<PasswordManagementControlPresenter._IPasswordManagementControl>
	{
		#region Constructors

		internal PasswordManagementControlPresenter(PasswordManagementControlPresenter._IPasswordManagementControl view, PasswordManagementInfo passwordManagementInfo) : base(view)
		{
			// The info is required because subclasses read their message from it.
			if(passwordManagementInfo == null)
				throw new ArgumentNullException("passwordManagementInfo");

			this.passwordManagementInfo = passwordManagementInfo;
			// InitView runs during the view's Init, so the panel state is set before later page
			// stages.
			View.Init += new EventHandler(View_Init);
		}

		#endregion

		PasswordManagementInfo passwordManagementInfo;

		#region Properties

		internal PasswordManagementInfo PasswordManagementInfo
		{
			get{ return passwordManagementInfo; }
		}

		#endregion

		#region Methods

		protected abstract string GetCustomMessage();

		protected virtual void InitView()
		{
			string customMessage = GetCustomMessage();
			
			// A null or empty message hides the panel; otherwise the panel is shown and the
			// literal gets the text.
			if(String.IsNullOrEmpty(customMessage))
			{
				View.CustomMessagePanel.Visible = false;
				return;
			}

			View.CustomMessagePanel.Visible = true;

			View.CustomMessageLiteralControl.Text = customMessage;
		}

		#endregion

		#region Event handlers

		void View_Init(object sender, EventArgs eventArgs)
		{
			InitView();
		}

		#endregion

		#region Interfaces

		public interface _IPasswordManagementControl : IView2
		{
			IPanel CustomMessagePanel
			{
				get;
			}

			ILiteral CustomMessageLiteralControl
			{
				get;
			}
		}

		#endregion
	}
}
