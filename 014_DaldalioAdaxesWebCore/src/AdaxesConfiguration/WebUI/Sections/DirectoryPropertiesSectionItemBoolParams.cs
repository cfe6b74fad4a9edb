using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for boolean properties.
	/// </summary>
	public class DirectoryPropertiesSectionItemBoolParams : DirectoryPropertiesSectionItemParams
	{
		private readonly ADM_WEBUI_BOOL_EDITOR_MODE_ENUM editorMode;
		/// <summary>
		/// Either custom text may be null or empty. The summaries say the default "true" or "false"
		/// text is then expected to be shown.
		/// </summary>
		private readonly string customTextForTrue;
		private readonly string customTextForFalse;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemBoolParams"/> class.
		/// </summary>
		/// <param name="editorMode">Boolean property editor mode.</param>
		/// <param name="customTextForTrue">Custom text to display instead of default boolean value.</param>
		/// <param name="customTextForFalse">Custom text to display instead of default boolean value.</param>
		public DirectoryPropertiesSectionItemBoolParams(ADM_WEBUI_BOOL_EDITOR_MODE_ENUM editorMode, string customTextForTrue, string customTextForFalse)
		{
			// No check ties the texts to editorMode, so they are stored whatever mode is chosen.
			this.editorMode = editorMode;
			this.customTextForTrue = customTextForTrue;
			this.customTextForFalse = customTextForFalse;
		}

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
			// class.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsBool; }
		}

		/// <summary>
		/// Gets boolean property editor mode.
		/// </summary>
		public ADM_WEBUI_BOOL_EDITOR_MODE_ENUM EditorMode
		{
			get { return editorMode; }
		}

		/// <summary>
		/// Gets the custom text to display when the value is <value>true</value>, instead of default "true" value.
		/// </summary>
		public string CustomTextForTrue
		{
			get { return customTextForTrue; }
		}

		/// <summary>
		/// Gets the custom text to display when the value is <value>false</value>, instead of default "false" value.
		/// </summary>
		public string CustomTextForFalse
		{
			get { return customTextForFalse; }
		}

	}
}
