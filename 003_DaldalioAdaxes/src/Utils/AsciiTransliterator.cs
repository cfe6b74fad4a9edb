namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Provides transliterator to be able to transform any character-based string
	/// to an ASCII-one.
	/// </summary>
	public static partial class AsciiTransliterator
	{
	}
}
