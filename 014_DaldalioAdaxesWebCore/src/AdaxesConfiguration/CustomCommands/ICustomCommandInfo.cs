using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands
{
	/// <summary>
	/// A custom command of the service as the configuration queries list it.
	/// </summary>
	public interface ICustomCommandInfo
	{
		Guid Id { get; }

		/// <summary>
		/// The command with its parameters, as handed to the web apps (the service model's DTO, not
		/// the CustomCommandDto of this namespace).
		/// </summary>
		Models.WebApp.CustomCommandDto GetDto();
	}
}
