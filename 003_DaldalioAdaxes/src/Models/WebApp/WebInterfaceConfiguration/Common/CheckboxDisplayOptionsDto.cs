/*
 * Checkbox display options. The JsonDerivedType attributes let the serializer write a type
 * discriminator when this base type is used, so the M365 subclass keeps its extra flag.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	[JsonDerivedType(typeof(CheckboxDisplayOptionsDto), typeDiscriminator: "CheckboxDisplayOptionsDto")]
	[JsonDerivedType(typeof(CheckboxDisplayOptionsM365Dto), typeDiscriminator: "CheckboxDisplayOptionsM365Dto")]
	public class CheckboxDisplayOptionsDto
	{
		public bool DefaultValue
		{
			get;
			set;
		}

		public bool Visible
		{
			get;
			set;
		}

		public bool PreviewAndSelect
		{
			get;
			set;
		}
	}
}
