namespace Daldalio.Adaxes
{
	/// <summary>
	/// Fixed, not localized, text pieces that the service builds values from.
	/// </summary>
	internal static class CommonStrings
	{
		/// <summary>
		/// The separator of the local part and the domain of an email address or a user
		/// principal name.
		/// </summary>
		public const string Symbol_AtSign = "@";
	}
}
