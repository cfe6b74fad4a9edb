/*
 * Base for the per-type settings of a form item. Each subclass reports its item type and converts
 * itself to and from the matching DTO subclass, which its FromDto casts to.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	[XmlType(Namespace = "http://daldalio.com/adaxes")]
	public abstract class DirectoryPropertiesSectionItemParams : ConfigurationSettingsContainer
	{
		public abstract Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType
		{
			get;
		}

		public abstract Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(
			WebInterfaceConvertToDtoOptions options);

		public abstract void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto);
	}
}
