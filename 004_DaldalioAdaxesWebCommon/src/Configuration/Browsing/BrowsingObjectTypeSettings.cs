/*
 * Describes one browsable object type by its type string, a container flag and an icon index, all
 * fixed at construction and read through get-only properties.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
    public class BrowsingObjectTypeSettings
    {
        private readonly string objectType;
        private readonly bool isContainer;
        private readonly int iconIndex;

        /// <summary>
        /// Performs no checks: objectType may be null, and iconIndex is stored even if negative.
        /// </summary>
        public BrowsingObjectTypeSettings(string objectType, bool isContainer, int iconIndex)
        {
            this.objectType = objectType;
            this.isContainer = isContainer;
            this.iconIndex = iconIndex;
        }

        public string ObjectType
        {
            get
            {
                return this.objectType;
            }
        }

        public bool IsContainer
        {
            get
            {
                return this.isContainer;
            }
        }

        public int IconIndex
        {
            get
            {
                return this.iconIndex;
            }
        }
    }
}
