using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards
{
	/// <summary>
	/// Mode in which wizard is invoked: add or edit
	/// </summary>
	public enum WizardMode
	{
		/// <summary>
		/// The wizard's Mode property holds one of these two values and can be set as well as read.
		/// </summary>
		Add,
		Edit
	}

	/// <summary>
	/// Wizard interface
	/// </summary>
	internal interface IWizard
	{
		/// <summary>
		/// Current page of wizard
		/// </summary>
		IWizardPage CurrentPage { get; set; }

		/// <summary>
		/// Gets the caption.
		/// </summary>
		string Caption { get; }

		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		WizardMode Mode { get; set; }

		/// <summary>
		/// Sets the wizard buttons.
		/// </summary>
		/// <param name="buttons">The buttons.</param>
		void SetWizardButtons(int buttons);

		/// <summary>
		/// Gets the type of the next page.
		/// </summary>
		/// <returns></returns>
		Type GetNextPageType();

		/// <summary>
		/// Gets the type of the previous page.
		/// </summary>
		/// <returns></returns>
		Type GetPreviousPageType();
	}
}
