namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards
{
	/// <summary>
	/// Buttons of wizard UI
	/// </summary>
	internal enum WizardButton
	{
		/// <summary>
		/// Each value is a distinct bit, so several buttons can be combined in one int, e.g. Back |
		/// Next = 3 and Back | Finish = 5.
		/// </summary>
		Back = 1,
		Next = 2,
		Finish = 4,
	}

	/// <summary>
	/// Interface of wizard page
	/// </summary>
	internal interface IWizardPage
	{
		/// <summary>
		/// Gets the title of wizard page
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Gets the subtitle of wizard page
		/// </summary>
		string Subtitle { get; }

		/// <summary>
		/// Updates data
		/// </summary>
		/// <param name="save">if set to <c>true</c> [save].</param>
		void UpdateData(bool save);

		/// <summary>
		/// Validates data
		/// </summary>
		/// <returns></returns>
		bool ValidateData();
	}
}
