namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Represents a server control used as a CAPTCHA.
	/// It controls CAPTCHA title, textbox for input an answer to CAPTCHA and CAPTCHA image.
	/// </summary>
	public interface ICaptchaControl: IPanel {
		/// <summary>
		/// Gets or sets control's title.
		/// </summary>
		string Title {
			// The title is separate from the answer input and the image.
			get;
			set;
		}

		/// <summary>
		/// Gets a <see cref="ITextBox"/>
		/// containing user input for the CAPTCHA control.
		/// </summary>
		ITextBox CaptchaTextBox
		{
			// Holds the user's answer; IsValid decides whether it is correct.
			get;
		}
		
		/// <summary>
		/// Indicates whether the client user input is valid.
		/// </summary>
		bool IsValid();
	}
}
