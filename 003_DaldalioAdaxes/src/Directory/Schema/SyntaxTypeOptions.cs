namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Values of the options part of a <see cref="SyntaxIdentifier"/>.
	/// </summary>
	public static class SyntaxTypeOptions
	{
		/// <summary>
		/// No options: the plain syntax of a type.
		/// </summary>
		public const int None = 0;
	}
}
