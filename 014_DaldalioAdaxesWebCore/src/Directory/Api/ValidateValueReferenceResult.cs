/*
 * Immutable outcome of a validation: a validity flag plus the invalid references; the handler
 * pairs true with null and false with a non-empty array.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class ValidateValueReferenceResult
    {
        private readonly bool isValid;
        private readonly string[] invalidReferences;

        public ValidateValueReferenceResult(bool isValid, string[] invalidReferences)
        {
            this.isValid = isValid;
            this.invalidReferences = invalidReferences;
        }

        public bool IsValid { get { return this.isValid; } }
        public string[] InvalidReferences { get { return this.invalidReferences; } }
    }
}
