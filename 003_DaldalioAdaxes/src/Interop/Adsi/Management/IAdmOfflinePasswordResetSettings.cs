/*
 * Declares a COM-visible dual interface of read-write strings for an offline password reset flow,
 * grouped by prefix into an intro dialog and a steps dialog with four numbered step texts. It
 * holds values only and performs no actions.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access to Adaxes Self-Service Client Offline Password Reset settings.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("0AC73540-BB87-42F0-8D6C-54C40486F054")]
	public interface IAdmOfflinePasswordResetSettings
	{
		string IntroDialogTitle { get; set; }
		string IntroDialogError { get; set; }

		string IntroDialogText1 { get; set; }

		string IntroDialogText2 { get; set; }

		string IntroDialogResetOfflineButtonText { get; set; }

		string IntroDialogRetryButtonText { get; set; }

		string IntroDialogCancelButtonText { get; set; }

		string StepsDialogTitle { get; set; }

		string StepsDialogHeaderText { get; set; }

		string StepsDialogStep1Text { get; set; }

		string StepsDialogStep2Text { get; set; }

		string StepsDialogStep3Text { get; set; }

		string StepsDialogStep4Text { get; set; }

		string StepsDialogResponseKeyLabel { get; set; }

		string StepsDialogNewPasswordLabel { get; set; }

		string StepsDialogResetPasswordButtonText { get; set; }

		string StepsDialogCancelButtonText { get; set; }

		/// <summary>
		/// The obsolete member stays in the interface because removing it would shift the member
		/// layout that dual COM callers rely on.
		/// </summary>
		[Obsolete("This property is obsolete and is no longer supported.")]
		int AccentColor { get; set; }
	}
}
