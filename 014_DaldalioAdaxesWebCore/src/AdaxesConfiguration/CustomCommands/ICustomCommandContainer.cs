using System;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands
{
	/// <summary>
	/// The service's container of custom commands.
	/// </summary>
	public interface ICustomCommandContainer : IDirectoryContainer
	{
		/// <summary>
		/// Finds the custom command by its ID; a missing command throws unless
		/// <paramref name="suppressNotFoundException"/> is set, in which case null is returned.
		/// </summary>
		ICustomCommand GetCustomCommand(Guid id, bool suppressNotFoundException = false);
	}
}
