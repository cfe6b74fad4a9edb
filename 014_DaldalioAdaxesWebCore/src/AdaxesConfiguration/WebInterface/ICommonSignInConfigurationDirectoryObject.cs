using System.Threading.Tasks;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	/// <summary>
	/// The common sign-in configuration, shared by all web interfaces.
	/// </summary>
	public interface ICommonSignInConfigurationDirectoryObject : IWebInterfaceConfigurationDirectoryObjectBase
	{
		Task<OperationResult> SetConfiguration(CommonSignInConfigurationDto configDto);

		/// <summary>
		/// Whether the signed-in user meets a redirection condition of the sign-in configuration.
		/// </summary>
		bool IsConditionMet(RedirectionConditionDtoBase condition);
	}
}
