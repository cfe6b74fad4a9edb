/*
 * Describes one object type for browsing: its name, whether it is a container, and an icon index.
 * BrowsingFilterOptionsSettings drops instances whose name is null or empty.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class BrowsingObjectTypeSettings
    {
        private readonly string objectType;
        private readonly bool isContainer;
        private readonly int iconIndex;

        public BrowsingObjectTypeSettings(string objectType, bool isContainer, int iconIndex)
        {
            this.objectType = objectType;
            this.isContainer = isContainer;
            // Stored as given, with no range check.
            this.iconIndex = iconIndex;
        }

        public string ObjectType
        {
            get { return objectType; }
        }

        public bool IsContainer
        {
            get { return isContainer; }
        }

        public int IconIndex
        {
            get { return iconIndex; }
        }
    }
}
