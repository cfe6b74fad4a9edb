/*
 * Holds one directory entry's DN, object type, display name and canonical name, plus the DN and
 * canonical name of its parent.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    internal class DnItemData
    {
        public DnItemData()
        {
        }

        public DnItemData(string dn, string objectType)
            : this()
        {
            this.Dn = dn;
            this.ObjectType = objectType;
        }

        internal string Dn { get; set; }

        internal string ObjectType { get; set; }

        internal string Canonical { get; set; }

        internal string Name { get; set; }

        internal string ParentDn { get; set; }

        internal string ParentCanonical { get; set; }

        /// <summary>
        /// Copies every property one by one; since all six are strings, the copy is independent of
        /// the original.
        /// </summary>
        internal DnItemData GetCopy()
        {
            DnItemData result = new DnItemData
            {
                Dn = this.Dn,
                ObjectType = this.ObjectType,
                Canonical = this.Canonical,
                Name = this.Name,
                ParentDn = this.ParentDn,
                ParentCanonical = this.ParentCanonical
            };
            return result;
        }
    }
}
