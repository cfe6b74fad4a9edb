/*
 * One item in a quick select or filter list: an identifier, an enabled flag, a priority and an
 * in-more flag. Equals and GetHashCode both use all four fields, so two separate instances with
 * the same values count as equal in a HashSet or as a dictionary key.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class QuickSelectFilterItem
    {
        private readonly ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId;
        private readonly bool enabled;
        private readonly int priority;
        private readonly bool inMore;

        public QuickSelectFilterItem(
            ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId,
            bool enabled,
            int priority,
            bool inMore)
        {
            this.itemId = itemId;
            this.enabled = enabled;
            this.priority = priority;
            this.inMore = inMore;
        }

        public override bool Equals(object obj)
        {
            // Null is never equal, and the same reference is always equal.
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            // "as" gives null for any other type, so such objects compare unequal; subclass
            // instances pass the cast.
            var other = obj as QuickSelectFilterItem;
            if (other == null)
                return false;

            return itemId == other.itemId && enabled == other.enabled && priority == other.priority && inMore == other.inMore;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication by 397 wrap around even in a build with overflow
            // checking turned on.
            unchecked
            {
                // Each step multiplies the running hash by 397 and XORs in the next field, so
                // field order matters. With itemId 1 and enabled true (hash 1), the first step
                // gives (1*397)^1 = 396.
                int hashCode = (int)itemId;
                hashCode = (hashCode * 397) ^ enabled.GetHashCode();
                hashCode = (hashCode * 397) ^ priority;
                hashCode = (hashCode * 397) ^ inMore.GetHashCode();
                return hashCode;
            }
        }

        public ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM ItemId
        {
            get { return this.itemId; }
        }

        public bool Enabled
        {
            get { return this.enabled; }
        }

        public int Priority
        {
            get { return this.priority; }
        }

        public bool InMore
        {
            get { return this.inMore; }
        }
    }
}
