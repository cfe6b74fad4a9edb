using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;

namespace Daldalio.Adaxes.Web.Common.Configuration.WebUISelection
{
	/// <summary>
	/// Automatic WebUI type selection settings for the target account on the sign-in page.
	/// </summary>
	[Serializable]
	public class SignInTargetWebUIAutoSelection
	{
		/// <summary>
		/// The selection type is fixed once constructed. The fallback behaviour and the error
		/// message can still be changed later.
		/// </summary>
		private readonly ADM_WEBUI_AUTOSELECTIONTYPE_ENUM autoSelectionType;
		private ReadOnlyCollection<SignInTargetWebUISelectionRule> rules;
		private ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM whenAutoSelectionFails;
		private string autoSelectionErrorMessage;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignInTargetWebUIAutoSelection"/> class.
		/// </summary>
		/// <param name="rules">The selection rules.</param>
		/// <param name="autoSelectionType">Automatic WebUI type selection mode.</param>
		/// <param name="whenAutoSelectionFails">What to do when automatic WebUI type selection fails.</param>
		/// <param name="autoSelectionErrorMessage">Automatic selection error message.</param>
		public SignInTargetWebUIAutoSelection(
			ADM_WEBUI_AUTOSELECTIONTYPE_ENUM autoSelectionType,
			SignInTargetWebUISelectionRule[] rules,
			ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM whenAutoSelectionFails,
			string autoSelectionErrorMessage)
		{
			this.autoSelectionType = autoSelectionType;
			// A null rules array becomes an empty read-only collection, so Rules is never null.
			// The collection wraps the caller's array, so later changes to that array show through
			// it.
			this.rules = new ReadOnlyCollection<SignInTargetWebUISelectionRule>(rules ?? new SignInTargetWebUISelectionRule[0]);
			this.whenAutoSelectionFails = whenAutoSelectionFails;
			this.autoSelectionErrorMessage = autoSelectionErrorMessage;
		}

		/// <summary>
		/// Gets automatic WebUI type selection mode.
		/// </summary>
		/// <value>Automatic WebUI type selection mode.</value>
		public ADM_WEBUI_AUTOSELECTIONTYPE_ENUM AutoSelectionType
		{
			get { return autoSelectionType; }
		}

		/// <summary>
		/// Gets the selection rules.
		/// </summary>
		/// <value>The selection rules.</value>
		public ReadOnlyCollection<SignInTargetWebUISelectionRule> Rules
		{
			get { return rules; }
		}

		/// <summary>
		/// Gets or sets what to do when automatic WebUI type selection fails.
		/// </summary>
		/// <value>What to do when automatic WebUI type selection fails.</value>
		public ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM WhenAutoSelectionFails
		{
			get { return whenAutoSelectionFails; }
			// This setter is not protected by any read-only state, so the value can be changed at
			// any time.
			set { whenAutoSelectionFails = value; }
		}

		/// <summary>
		/// Gets or sets automatic selection error message.
		/// </summary>
		/// <value>Automatic selection error message.</value>
		public string AutoSelectionErrorMessage
		{
			get { return autoSelectionErrorMessage; }
			set { autoSelectionErrorMessage = value; }
		}
	}
}
