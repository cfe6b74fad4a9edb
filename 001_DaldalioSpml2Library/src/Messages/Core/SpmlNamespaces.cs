namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// XML namespace of the SPML 2.0 core schema (OASIS), used by the core message elements.
    /// </summary>
    public static class SpmlNamespaces
    {
        /// <summary>The SPML 2.0 core namespace.</summary>
        public const string Namespace = "urn:oasis:names:tc:SPML:2:0";
    }
}
