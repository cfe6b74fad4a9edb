namespace Daldalio.Adaxes.Utils.Adam
{
    /// <summary>
    /// The DN substitution of an LDIF import: every occurrence of <see cref="From"/> (the
    /// placeholder the export wrote in place of the container DN) is imported as
    /// <see cref="To"/> (the container DN of the target).
    /// </summary>
    public sealed class LdifImportReplacement
    {
        private readonly string from;
        private readonly string to;

        public LdifImportReplacement(string from, string to)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(from, "from");

            this.from = from;
            this.to = to;
        }

        public string From
        {
            get { return this.from; }
        }

        public string To
        {
            get { return this.to; }
        }
    }
}
