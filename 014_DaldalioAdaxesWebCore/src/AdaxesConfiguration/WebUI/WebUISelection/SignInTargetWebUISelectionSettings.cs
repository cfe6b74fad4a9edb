using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;


namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection
{
	/// <summary>
	/// Represents WebUI selection settings for WebUI sign-in pages. Used when signing in to WebUI.
	/// </summary>
	public class SignInTargetWebUISelectionSettings
	{
		/// <summary>
		/// Fixed at construction; it tells which of AutoSelection or ManualSelection applies.
		/// </summary>
		private readonly ADM_WEBUI_SELECTIONTYPE_ENUM selectionType;
		/// <summary>
		/// Either selection object may be null. The constructor does not check that the one
		/// matching selectionType is present, so readers must handle null themselves.
		/// </summary>
		private SignInTargetWebUIAutoSelection autoSelection;
		private SignInTargetWebUIManualSelection manualSelection;
		
		/// <summary>
		/// Initializes a new instance of SignInTargetWebUISelectionSettings class
		/// </summary>
		/// <param name="selectionType">Sign-in target WebUI selection type.</param>
		/// <param name="autoSelection">Automatic sign-in target WebUI selection parameters. Can be null.</param>
		/// <param name="manualSelection">Manual sign-in target WebUI selection parameters. Can be null.</param>
		public SignInTargetWebUISelectionSettings(ADM_WEBUI_SELECTIONTYPE_ENUM selectionType,
			SignInTargetWebUIAutoSelection autoSelection, SignInTargetWebUIManualSelection manualSelection)
		{
			// The constructor validates nothing, so any combination of type and selection objects
			// is accepted as given.
			this.selectionType = selectionType;
			this.autoSelection = autoSelection;
			this.manualSelection = manualSelection;
		}

		/// <summary>
		/// Gets sign-in target WebUI selection type.
		/// </summary>
		public ADM_WEBUI_SELECTIONTYPE_ENUM SelectionType
		{
			get { return selectionType; }
		}
		/// <summary>
		/// Gets automatic sign-in target WebUI selection parameters. Can be null.
		/// </summary>
		public SignInTargetWebUIAutoSelection AutoSelection
		{
			get { return autoSelection; }
		}
		/// <summary>
		/// Gets manual sign-in target WebUI selection parameters. Can be null.
		/// </summary>
		public SignInTargetWebUIManualSelection ManualSelection
		{
			get { return manualSelection; }
		}
	}
}
