/*
 * Read-only client value for one link column entry: URL, display name, warning and empty-state
 * message.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    public class LinkColumnClientValue
    {
        private readonly string url;
        private readonly string displayName;
        private readonly string warning;
        private readonly string emptyMessage;

        /// <summary>
        /// No argument is checked, so any of the four may be null.
        /// </summary>
        public LinkColumnClientValue(string url, string displayName, string warning, string emptyMessage)
        {
            this.url = url;
            this.displayName = displayName;
            this.warning = warning;
            this.emptyMessage = emptyMessage;
        }

        public string Url => url;

        public string DisplayName => displayName;

        public string Warning => warning;

        public string EmptyMessage => emptyMessage;
    }
}
