/*
 * Carries a title, plain and HTML message texts, and a CanContinue flag; every property is freely
 * settable.
 */
namespace Daldalio.Adaxes.Models.Common
{
    public class VerifyCredentialErrorDto
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string MessageHtml { get; set; }
        public bool CanContinue { get; set; }
    }
}
