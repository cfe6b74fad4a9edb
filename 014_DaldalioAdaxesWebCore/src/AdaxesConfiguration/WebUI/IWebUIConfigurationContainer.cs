using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public interface IWebUIConfigurationContainer : IDirectoryObject
	{
		#region Properties

		IDirectoryChangesTracker DirectoryChangesTracker { get; }

		#endregion Properties

		#region Methods

		/// <remarks>
		/// If there is no configuration with <paramref name="configurationName"/> name
		/// then returns null.
		/// </remarks>
		IWebUIConfiguration GetConfiguration(string configurationName);

		/// <summary>
		/// Gets a built-in configuration by its id, not by its name.
		/// </summary>
		IWebUIConfiguration GetBuiltInConfiguration(string configurationId);

		IWebUICommonSignInConfiguration GetCommonSignInConfiguration();

		/// <remarks>
		/// Returns an array of custom configurations, without built-in configurations.
		/// </remarks>
		IWebUITypeConfiguration[] GetWebUITypes();

		/// <exception cref="WrongParametersException">
		/// Parameter name is null.
		/// </exception>
		Task<OperationResult> CreateWebUITypeConfigurationAsync(
			string name,
			string prototypeConfigurationId,
			string displayName,
			int priority,
			bool enabled);

		WebUIConfiguratorSettings GetConfiguratorSettings();

		/// <exception cref="WrongParametersException">
		/// Parameter 'settings' is null.
		/// </exception>
		Task<OperationResult> SetConfiguratorSettingsAsync(
			WebUIConfiguratorSettings settings);

		#endregion Methods
	}
}
