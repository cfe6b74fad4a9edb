/*
 * Holds one flag for a text form item, whether to use a multiline editor. It copies that flag to
 * and from its DTO and stores it as an XML attribute.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
	[XmlType(Namespace = "http://daldalio.com/adaxes")]
	public class DirectoryPropertiesSectionItemMultilineParams : DirectoryPropertiesSectionItemParams
	{
		public DirectoryPropertiesSectionItemMultilineParams()
		{
			
		}
		
		public DirectoryPropertiesSectionItemMultilineParams(bool useMultilineEditor)
		{
			this.useMultilineEditor = useMultilineEditor;
		}
		
		private bool useMultilineEditor;

		#region Public members

		[XmlAttribute("useMultilineEditor")]
		public bool UseMultilineEditor
		{
			get { return useMultilineEditor; }
			set { useMultilineEditor = value; }
		}

		public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType
		{
			get { return Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.Multiline; }
		}

		public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(
			WebInterfaceConvertToDtoOptions options)
		{
			var multilineItem = new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemMultilineParamsDto
			{
				UseMultilineEditor = UseMultilineEditor,
			};
			return multilineItem;
		}

		public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto)
		{
			// The cast throws InvalidCastException if the caller passes a DTO of another item
			// type.
			var multilineItem = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemMultilineParamsDto) dto;
			UseMultilineEditor = multilineItem.UseMultilineEditor;
		}
		#endregion
	}
}
