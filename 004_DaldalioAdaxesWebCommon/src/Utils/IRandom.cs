/*
 * Produces random integers, either below a maximum or within a range, and random strings of a
 * given length drawn from allowed characters.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IRandom
    {
        int NextInt32(int maxValue);

        int NextInt32(int minValue, int maxValue);

        string GenerateRandomString(char[] allowedChars, int length);
    }
}
