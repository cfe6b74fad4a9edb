/*
 * Parameters for a string property item, holding only whether a multiline editor is used.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class DirectoryPropertiesSectionItemMultilineParams :
		DirectoryPropertiesSectionItemParams
	{
		private readonly bool useMultilineEditor;


		public DirectoryPropertiesSectionItemMultilineParams(bool useMultilineEditor)
		{
			this.useMultilineEditor = useMultilineEditor;
		}


		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_STRING_MULTILINE; }
		}


		public bool UseMultilineEditor
		{
			get { return useMultilineEditor; }
		}
	}
}
