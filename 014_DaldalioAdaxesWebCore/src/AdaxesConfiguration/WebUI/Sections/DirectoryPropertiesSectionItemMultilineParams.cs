using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for multi-line properties.
	/// </summary>
	public class DirectoryPropertiesSectionItemMultilineParams: DirectoryPropertiesSectionItemParams
	{
		private readonly bool useMultilineEditor;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemMultilineParams"/> class.
		/// </summary>
		/// <param name="useMultilineEditor">Whether to use multiline editor box.</param>
		public DirectoryPropertiesSectionItemMultilineParams(bool useMultilineEditor)
		{
			// When false, the value is edited in a single-line text box.
			this.useMultilineEditor = useMultilineEditor;
		}

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
			// class.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsMultiline; }
		}

		/// <summary>
		/// <value>True</value> if multiline editor box is used; <value>false</value> if it's not,
		/// and a usual string editor box is used.
		/// </summary>
		public bool UseMultilineEditor
		{
			get { return useMultilineEditor; }
		}

	}
}
