/*
 * Common base for web interface configuration objects: a directory object that also reads its
 * configuration as a DTO and exposes its configuration type and name.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public interface IWebInterfaceConfigurationDirectoryObjectBase : IDirectoryObject, IWebInterfaceConfigurationDtoReader
	{
		WebInterfaceConfigurationType Type { get; }
		string ConfigurationName { get; }
	}
}
