namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Represents an entity that generates random values.
	/// </summary>
	public interface IRandom
	{
		/// <summary>
		/// Generates a random integer in [0; <paramref name="maxValue"/>).
		/// </summary>
		/// <param name="maxValue">exclusive upper bound</param>
		int NextInt32(int maxValue);
		
		/// <summary>
		/// Generates a random integer in [<paramref name="minValue"/>; <paramref name="maxValue"/>).
		/// </summary>
		/// <param name="minValue">inclusive lower bound</param>
		/// <param name="maxValue">exclusive upper bound</param>
		/// <returns></returns>
		int NextInt32(int minValue, int maxValue);

		/// <summary>
		/// Generates a string of the specified <paramref name="length"/> that contains only
		/// characters from the specified <paramref name="allowedChars"/>.
		/// </summary>
		/// <param name="allowedChars">array of unique characters, each character can be repeated in the string multiple times</param>
		/// <param name="length">length of the generated string</param>
		string GenerateRandomString(char[] allowedChars, int length);
	}
}
