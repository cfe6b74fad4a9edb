/*
 * The web app's view of which operations and features the active configuration enables. It extends
 * IConfigurationRestrictor and IHostApplicationRestrictions. Each operation is an
 * IConfigurationRestrictorOperation exposing IsAllowed, and some use richer sub-interfaces. Whole
 * features are plain booleans.
 */
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IAppConfigurationRestrictor : IConfigurationRestrictor, IHostApplicationRestrictions
	{
		/// <summary>
		/// AddMember and RemoveMember are separate switches, but the controller treats either one
		/// as enabling both membership entries.
		/// </summary>
		IConfigurationRestrictorOperation AddMember { get; }

		IConfigurationRestrictorOperation RemoveMember { get; }

		IConfigurationRestrictorOperation ChangePassword { get; }

		IConfigurationRestrictorOperation ResetPassword { get; }

		IConfigurationRestrictorOperation Copy { get; }

		IConfigurationRestrictorOperation Export { get; }

		/// <summary>
		/// Create has its own interface that can also be checked per object type.
		/// </summary>
		IConfigurationRestrictorCreateOperation Create { get; }

		/// <summary>
		/// Like the membership pair, either account switch lets the controller offer the account
		/// status entry.
		/// </summary>
		IConfigurationRestrictorOperation EnableAccount { get; }

		IConfigurationRestrictorOperation DisableAccount { get; }

		IConfigurationRestrictorOperation Delete { get; }

		/// <summary>
		/// Modify gates both the modify entry and the rename entry in the controller.
		/// </summary>
		IConfigurationRestrictorModifyOperation Modify { get; }

		IConfigurationRestrictorOperation ModifyUserAdvancedParams { get; }

		IConfigurationRestrictorCustomCommandOperation ExecuteCustomCommand { get; }

		IConfigurationRestrictorOperation CreateMailbox { get; }

		IConfigurationRestrictorOperation DeleteMailbox { get; }

		IConfigurationRestrictorOperation MoveMailbox { get; }

		IConfigurationRestrictorOperation EnableEmailAddress { get; }

		IConfigurationRestrictorOperation DeleteEmailAddress { get; }

		IConfigurationRestrictorConvertMailboxOperation ConvertMailbox { get; }

		IConfigurationRestrictorExchangePropertiesOperation ExchangeProperties { get; }

		IConfigurationRestrictorOperation Move { get; }

		/// <summary>
		/// ResetAccount is a switch separate from ResetPassword, even though the controller gates
		/// both on the same extended right.
		/// </summary>
		IConfigurationRestrictorOperation ResetAccount { get; }

		IConfigurationRestrictorOperation SendMail { get; }

		IConfigurationRestrictorOperation SendSms { get; }

		IConfigurationRestrictorOperation UnlockAccount { get; }

		IConfigurationRestrictorOperation RestoreDeletedObjects { get; }

		IConfigurationRestrictorOperation ExportVCard { get; }

		IConfigurationRestrictorOperation AddToBasket { get; }

		IConfigurationRestrictorOperation ResetMultifactorAuthentication { get; }

		/// <summary>
		/// These feature flags are plain booleans rather than operation objects, so they have no
		/// sub-checks.
		/// </summary>
		bool PasswordSelfServiceEnabled { get; }

		bool ReportsEnabled { get; }

		bool BasketEnabled { get; }

		bool FavoritesEnabled { get; }

		/// <summary>
		/// In the controller, this flag alone gates the approval entries.
		/// </summary>
		bool ApprovalsEnabled { get; }

		bool ServiceNotificationsEnabled { get; }

		/// <summary>
		/// Report settings hang off their own interface, separate from ReportsEnabled above.
		/// </summary>
		IConfigurationRestrictorReportsSettings ReportsSettings { get; }
	}
}
