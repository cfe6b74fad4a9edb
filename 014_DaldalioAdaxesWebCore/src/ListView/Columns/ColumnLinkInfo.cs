/*
 * Holds the names of four properties, for a link column's link, display name, warning and
 * empty-state message. The constructor sets them once and they are exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    public class ColumnLinkInfo
    {
        // Private members
        private readonly string linkPropertyName;
        private readonly string displayNamePropertyName;
        private readonly string warningPropertyName;
        private readonly string emptyMessagePropertyName;

        /// <summary>
        /// No argument is checked, so any of the four names may be null or empty, and code reading
        /// these properties must allow for that.
        /// </summary>
        public ColumnLinkInfo(string linkPropertyName, string displayNamePropertyName, string warningPropertyName, string emptyMessagePropertyName)
        {
            this.linkPropertyName = linkPropertyName;
            this.displayNamePropertyName = displayNamePropertyName;
            this.warningPropertyName = warningPropertyName;
            this.emptyMessagePropertyName = emptyMessagePropertyName;
        }

        public string LinkPropertyName => linkPropertyName;

        public string DisplayNamePropertyName => displayNamePropertyName;

        public string WarningPropertyName => warningPropertyName;

        public string EmptyMessagePropertyName => emptyMessagePropertyName;
    }
}
