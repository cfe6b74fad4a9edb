namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Specifies frequency of UserPasswordSetSecurity prompts.
	/// </summary>
	public enum UserPssPromptFrequency {
		/// <summary>
		/// UserPasswordSetSecurity prompt will appear every time when user opens Home Desktop page.
		/// </summary>
		EveryTime,

		/// <summary>
		/// UserPasswordSetSecurity prompt will appear once a day when user opens Home Desktop page.
		/// </summary>
		OnceADay
	}
}
