/*
 * Reads a configuration as a DTO limited to the named elements, optionally including objects the
 * configuration references.
 */
using System.Net.Mail;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public interface IWebInterfaceConfigurationDtoReader
	{
		Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationDtoBase GetConfiguration(string[] elements, bool includeReferencedObjects);
	}
}
