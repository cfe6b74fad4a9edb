/*
 * Parameters for a boolean property item. They hold the editor mode and optional display texts for
 * the true and false values.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class DirectoryPropertiesSectionItemBoolParams :
		DirectoryPropertiesSectionItemParams
	{
		private readonly ADM_WEBUI_BOOL_EDITOR_MODE_ENUM editorMode;
		/// <summary>
		/// Both custom texts are stored as given and may be null; nothing here checks them against
		/// the editor mode.
		/// </summary>
		private readonly string customTextForTrue;
		private readonly string customTextForFalse;


		public DirectoryPropertiesSectionItemBoolParams(
			ADM_WEBUI_BOOL_EDITOR_MODE_ENUM editorMode, string customTextForTrue, string customTextForFalse)
		{
			this.editorMode = editorMode;
			this.customTextForTrue = customTextForTrue;
			this.customTextForFalse = customTextForFalse;
		}


		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_BOOL; }
		}


		public ADM_WEBUI_BOOL_EDITOR_MODE_ENUM EditorMode
		{
			get { return editorMode; }
		}


		public string CustomTextForTrue
		{
			get { return customTextForTrue; }
		}


		public string CustomTextForFalse
		{
			get { return customTextForFalse; }
		}
	}
}
