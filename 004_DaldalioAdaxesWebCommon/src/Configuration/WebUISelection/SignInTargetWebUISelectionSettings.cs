using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;

namespace Daldalio.Adaxes.Web.Common.Configuration.WebUISelection
{
	/// <summary>
	/// WebUI type selection settings for the target account on the sign-in page.
	/// </summary>
	[Serializable]
	public class SignInTargetWebUISelectionSettings
	{
		/// <summary>
		/// The selection type states which of the two settings objects is meant to be used. The
		/// other one may be null.
		/// </summary>
		private readonly ADM_WEBUI_SELECTIONTYPE_ENUM selectionType;
		private SignInTargetWebUIAutoSelection autoSelection;
		private SignInTargetWebUIManualSelection manualSelection;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignInTargetWebUISelectionSettings"/> class.
		/// </summary>
		/// <param name="selectionType">WebUI type selection mode.</param>
		/// <param name="autoSelection">Automatic WebUI type selection settings.</param>
		/// <param name="manualSelection">Manual WebUI type selection settings.</param>
		public SignInTargetWebUISelectionSettings(
			ADM_WEBUI_SELECTIONTYPE_ENUM selectionType,
			SignInTargetWebUIAutoSelection autoSelection,
			SignInTargetWebUIManualSelection manualSelection)
		{
			this.selectionType = selectionType;
			// The automatic and manual settings are not checked for null here. Callers should
			// check the one that matches the selection type before reading it.
			this.autoSelection = autoSelection;
			this.manualSelection = manualSelection;
		}

		/// <summary>
		/// Gets WebUI type selection mode.
		/// </summary>
		/// <value>WebUI type selection mode.</value>
		public ADM_WEBUI_SELECTIONTYPE_ENUM SelectionType
		{
			get { return selectionType; }
		}

		/// <summary>
		/// Gets automatic WebUI type selection settings.
		/// </summary>
		/// <value>Automatic WebUI type selection settings.</value>
		public SignInTargetWebUIAutoSelection AutoSelection
		{
			get { return autoSelection; }
		}

		/// <summary>
		/// Gets the manual WebUI type selection settings.
		/// </summary>
		/// <value>The manual WebUI type selection settings.</value>
		public SignInTargetWebUIManualSelection ManualSelection
		{
			get { return manualSelection; }
		}
	}
}
