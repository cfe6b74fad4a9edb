namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Web.Http;
	using AccessControl.Http;
	using Configuration.Operations;

	/// <summary>
	/// Represents a controller to work with custom commands.
	/// </summary>
	[AdmAuthorize]
	public class CustomCommandsController : ApiController
	{
		private readonly IAdmConfigurationQueriesWrapper configurationQueriesWrapper;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomCommandsController"/> class.
		/// </summary>
		/// <param name="configurationQueriesWrapper">The configuration queries wrapper.</param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="configurationQueriesWrapper"/> is null.
		/// </exception>
		public CustomCommandsController(IAdmConfigurationQueriesWrapper configurationQueriesWrapper)
		{
			if (configurationQueriesWrapper == null)
			{
				throw new ArgumentNullException("configurationQueriesWrapper");
			}

			this.configurationQueriesWrapper = configurationQueriesWrapper;
		}

		/// <summary>
		/// Gets the custom command.
		/// </summary>
		/// <param name="includeDisabled">Include also custom commands that are disabled.</param>
		/// <returns>Returns the custom command.</returns>
		public CustomCommandInfo[] GetCustomCommand([FromUri]bool includeDisabled = false)
		{
			// The wrapper takes an enabled-only flag, so the request value is inverted:
			// includeDisabled false asks for enabled commands only.
			AdmCustomCommandInfoWrapper[] customCommands = this.configurationQueriesWrapper.GetCustomCommandsInfo(!includeDisabled);
			// Capacity matches the source count since every wrapper yields exactly one entry.
			List<CustomCommandInfo> customCommandInfoList = new List<CustomCommandInfo>(customCommands.Length);
			foreach (AdmCustomCommandInfoWrapper customCommand in customCommands)
			{
				// Order of the returned array follows the order supplied by the wrapper.
				customCommandInfoList.Add(customCommand.GetCustomCommandInfo());
			}

			return customCommandInfoList.ToArray();
		}
	}
}
