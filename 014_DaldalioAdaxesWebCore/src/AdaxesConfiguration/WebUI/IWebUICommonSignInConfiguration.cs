using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public interface IWebUICommonSignInConfiguration
		: IWebUIConfiguration,
			IDirectoryObject,
			IConfigurationSnapshotReader
	{
		PasswordSelfServiceSettings PasswordSelfServiceSettings { get; }
		SignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings { get; }

		/// <summary>
		/// Typed snapshot of the sign-in configuration, in addition to ReadSnapshot.
		/// </summary>
		CommonSignInConfigurationSnapshot GetSnapshot();

		/// <exception cref="WrongParametersException">
		/// Parameter modifications is null.
		/// </exception>
		Task<OperationResult> ModifyConfigurationAsync(
			CommonSignInConfigurationParameters modifications);

		/// <exception cref="System.ArgumentNullException">
		/// Parameter 'condition' is null.
		/// </exception>
		/// <exception cref="System.NotSupportedException">
		/// "Condition" type is unsupported.
		/// </exception>
		bool IsConditionMet(
			WebUISignInCondition condition);
	}
}
