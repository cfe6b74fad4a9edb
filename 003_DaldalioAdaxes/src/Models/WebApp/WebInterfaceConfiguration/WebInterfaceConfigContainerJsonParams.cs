using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration
{
    /// <summary>
    /// JSON serialization params of WebInterfaceConfig.
    /// </summary>
	public class WebInterfaceConfigContainerJsonParams : WebInterfaceConfigJsonParams
	{
		/// <summary>
		/// Id of built-in config object - type of the WebInterfaceConfig container.
		/// </summary>
		public Guid? BuiltinConfigId { get; set; }
	}
}
