using System.Threading.Tasks;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	/// <summary>
	/// The shared sign-in configuration, written back in full; it also tests its redirection
	/// conditions against the current domain controller.
	/// </summary>
	public interface ICommonSignInConfigurationDirectoryObject : IWebInterfaceConfigurationDirectoryObjectBase
	{
		Task<OperationResult> SetConfiguration(CommonSignInConfigurationDto configDto);

		bool IsConditionMet(RedirectionConditionDtoBase condition);
	}
}
