namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Specifies why a SAML response is invalid.
    /// </summary>
    public enum InvalidSamlResponseReason
    {
        /// <summary>
        /// Unknown is zero, so an unset value carries no specific reason.
        /// </summary>
        Unknown = 0,
        InvalidRequestId = 1,
    }
}
