/*
 * Immutable pair of a URL and its display text, set once through the constructor and exposed
 * read-only.
 */
using System.Web;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class PathItem
    {
        private string url;
        private string text;

        public PathItem(string url, string text)
        {
            this.url = url;
            this.text = text;
        }

        public string Url
        {
            get { return url; }
        }

        public string Text
        {
            get { return text; }
        }
    }
}
