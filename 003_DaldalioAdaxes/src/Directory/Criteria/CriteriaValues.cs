/*
 * Special lower-case criteria values: "never" and "unspecified".
 */
namespace Daldalio.Adaxes.Directory.Criteria
{
    public static class
        CriteriaValues
    {
        public const string Never = "never";
        public const string Unspecified = "unspecified";
    }
}
