/*
 * Immutable set of Web UI component switches: favorites, basket, password self-service with its
 * enrollment invitation and prompt frequency, approvals, service notifications, and a My menu with
 * per-item flags. Everything is set once through a single 22-argument constructor and read through
 * getters. No flag is checked against another; for example, a My menu item can be on while
 * MyMenuEnabled is off.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public class ComponentsSettings
	{
		private readonly bool favoritesEnabled;

		private readonly bool basketEnabled;

		private readonly bool passwordSelfServiceEnabled;

		private readonly bool passwordSelfServiceEnrollInvitationEnabled;

		/// <summary>
		/// Stored as given; nothing here ties this frequency to the invitation flag or to
		/// passwordSelfServiceEnabled.
		/// </summary>
		private readonly ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM promptUserToEnrollFrequency;

		private readonly bool approvalsEnabled;

		private readonly bool serviceNotificationsEnabled;

		/// <summary>
		/// The menu switch and the item flags below are separate booleans; no item flag depends on
		/// this one inside the class.
		/// </summary>
		private readonly bool myMenuEnabled;

		private readonly bool myMenuWebUIEnabled;

		private readonly bool myMenuMyAccountEnabled;

		private readonly bool myMenuMyApprovalsEnabled;

		private readonly bool myMenuMyRequestsEnabled;

		private readonly bool myMenuMyManagedObjectsEnabled;

		private readonly bool myMenuMyDepartmentEnabled;

		private readonly bool myMenuMyTeamEnabled;

		/// <summary>
		/// The enroll, re-enroll and disenroll flags below are likewise independent of this flag
		/// and of passwordSelfServiceEnabled.
		/// </summary>
		private readonly bool myMenuPssEnabled;

		private readonly bool myMenuPssEnrollEnabled;

		private readonly bool myMenuPssReenrollEnabled;

		private readonly bool myMenuPssDisenrollEnabled;

		private readonly bool myMenuSettingsEnabled;

		private readonly bool myMenuSignOutEnabled;

		/// <summary>
		/// This field may be null, because the constructor stores the reference it gets without a
		/// check.
		/// </summary>
		private PasswordSelfServiceComponentSettings passwordSelfServiceSettings;

		public bool FavoritesEnabled
		{
			get
			{
				return favoritesEnabled;
			}
		}

		public bool BasketEnabled
		{
			get
			{
				return basketEnabled;
			}
		}

		public bool PasswordSelfServiceEnabled
		{
			get
			{
				return passwordSelfServiceEnabled;
			}
		}

		public bool PasswordSelfServiceEnrollInvitationEnabled
		{
			get
			{
				return passwordSelfServiceEnrollInvitationEnabled;
			}
		}

		public ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM PromptUserToEnrollFrequency
		{
			get
			{
				return promptUserToEnrollFrequency;
			}
		}

		public bool ApprovalsEnabled
		{
			get
			{
				return approvalsEnabled;
			}
		}

		public bool ServiceNotificationsEnabled
		{
			get
			{
				return serviceNotificationsEnabled;
			}
		}

		public bool MyMenuEnabled
		{
			get
			{
				return myMenuEnabled;
			}
		}

		public bool MyMenuWebUIEnabled
		{
			get
			{
				return myMenuWebUIEnabled;
			}
		}

		public bool MyMenuMyAccountEnabled
		{
			get
			{
				return myMenuMyAccountEnabled;
			}
		}

		public bool MyMenuMyApprovalsEnabled
		{
			get
			{
				return myMenuMyApprovalsEnabled;
			}
		}

		public bool MyMenuMyRequestsEnabled
		{
			get
			{
				return myMenuMyRequestsEnabled;
			}
		}

		public bool MyMenuMyManagedObjectsEnabled
		{
			get
			{
				return myMenuMyManagedObjectsEnabled;
			}
		}

		public bool MyMenuMyDepartmentEnabled
		{
			get
			{
				return myMenuMyDepartmentEnabled;
			}
		}

		public bool MyMenuMyTeamEnabled
		{
			get
			{
				return myMenuMyTeamEnabled;
			}
		}

		public bool MyMenuPssEnabled
		{
			get
			{
				return myMenuPssEnabled;
			}
		}

		public bool MyMenuPssEnrollEnabled
		{
			get
			{
				return myMenuPssEnrollEnabled;
			}
		}

		public bool MyMenuPssReenrollEnabled
		{
			get
			{
				return myMenuPssReenrollEnabled;
			}
		}

		public bool MyMenuPssDisenrollEnabled
		{
			get
			{
				return myMenuPssDisenrollEnabled;
			}
		}

		public bool MyMenuSettingsEnabled
		{
			get
			{
				return myMenuSettingsEnabled;
			}
		}

		public bool MyMenuSignOutEnabled
		{
			get
			{
				return myMenuSignOutEnabled;
			}
		}

		public PasswordSelfServiceComponentSettings PasswordSelfServiceSettings
		{
			get
			{
				return passwordSelfServiceSettings;
			}
		}

		/// <summary>
		/// The arguments follow the field order. Since 20 of them are bools, swapping two still
		/// compiles and silently changes the result, so the order at each call site matters.
		/// </summary>
		public ComponentsSettings(bool favoritesEnabled, bool basketEnabled, bool passwordSelfServiceEnabled, bool passwordSelfServiceEnrollInvitationEnabled, ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM promptUserToEnrollFrequency, bool approvalsEnabled, bool serviceNotificationsEnabled, bool myMenuEnabled, bool myMenuWebUIEnabled, bool myMenuMyAccountEnabled, bool myMenuMyApprovalsEnabled, bool myMenuMyRequestsEnabled, bool myMenuMyManagedObjectsEnabled, bool myMenuMyDepartmentEnabled, bool myMenuMyTeamEnabled, bool myMenuPssEnabled, bool myMenuPssEnrollEnabled, bool myMenuPssReenrollEnabled, bool myMenuPssDisenrollEnabled, bool myMenuSettingsEnabled, bool myMenuSignOutEnabled, PasswordSelfServiceComponentSettings passwordSelfServiceSettings)
		{
			this.favoritesEnabled = favoritesEnabled;
			this.basketEnabled = basketEnabled;
			this.passwordSelfServiceEnabled = passwordSelfServiceEnabled;
			this.passwordSelfServiceEnrollInvitationEnabled = passwordSelfServiceEnrollInvitationEnabled;
			this.promptUserToEnrollFrequency = promptUserToEnrollFrequency;
			this.approvalsEnabled = approvalsEnabled;
			this.serviceNotificationsEnabled = serviceNotificationsEnabled;
			this.myMenuEnabled = myMenuEnabled;
			this.myMenuWebUIEnabled = myMenuWebUIEnabled;
			this.myMenuMyAccountEnabled = myMenuMyAccountEnabled;
			this.myMenuMyApprovalsEnabled = myMenuMyApprovalsEnabled;
			this.myMenuMyRequestsEnabled = myMenuMyRequestsEnabled;
			this.myMenuMyManagedObjectsEnabled = myMenuMyManagedObjectsEnabled;
			this.myMenuMyDepartmentEnabled = myMenuMyDepartmentEnabled;
			this.myMenuMyTeamEnabled = myMenuMyTeamEnabled;
			this.myMenuPssEnabled = myMenuPssEnabled;
			this.myMenuPssEnrollEnabled = myMenuPssEnrollEnabled;
			this.myMenuPssReenrollEnabled = myMenuPssReenrollEnabled;
			this.myMenuPssDisenrollEnabled = myMenuPssDisenrollEnabled;
			this.myMenuSettingsEnabled = myMenuSettingsEnabled;
			this.myMenuSignOutEnabled = myMenuSignOutEnabled;
			this.passwordSelfServiceSettings = passwordSelfServiceSettings;
		}
	}
}
