/*
 * A modifier with an id and a priority that alters a configuration in place and supplies a tracker
 * for the directory changes it depends on.
 */
using System;
using Microsoft.Extensions.Options;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public interface IWebUIConfigurationModifier
	{
		string Id { get; }
		int Priority { get; }

		IDirectoryChangesTracker GetChangesTracker();
		void ModifyConfiguration(WebInterfaceConfigurationBase configuration);
	}
}
