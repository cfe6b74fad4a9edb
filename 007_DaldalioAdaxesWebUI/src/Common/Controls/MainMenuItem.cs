/*
 * Data holder for one main-menu entry: the text and URL that MainMenu renders, and a type that
 * MainMenu compares with SelectedType.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class MainMenuItem
    {        
        private string text;
        private string url;
        private MainMenuItemType type;

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
            }
        }

        /// <summary>
        /// MainMenu passes this value to ResolveClientUrl, so app-relative paths are accepted.
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }

            set
            {
                url = value;
            }
        }

        public MainMenuItemType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }
    }
}
