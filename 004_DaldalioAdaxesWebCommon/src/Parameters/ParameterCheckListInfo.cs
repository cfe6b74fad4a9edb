/*
 * Describes a list parameter made of check-box items, reported as ADM_PT_LIST, together with the
 * least number of items that must be selected. Both the items and the minimum are fixed at
 * construction.
 */
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    public class ParameterCheckListInfo : ParameterInfo
    {
        private ParameterCheckBoxInfo[] items;
        private int minimumSelectedItems;

        public ParameterCheckListInfo(
            string id, 
            string name, 
            string displayName, 
            object defaultValue,
            string hint, 
            string helpText, 
            ParameterCheckBoxInfo[] items, 
            int minimumSelectedItems)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            // The array is stored as passed, without a null check, so Items returns null when no
            // array is given; the same array instance backs the read-only view.
            this.items = items;
            this.minimumSelectedItems = minimumSelectedItems;
        }

        public override ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PT_LIST; }
        }

        public IReadOnlyCollection<ParameterCheckBoxInfo> Items
        {
            get { return items; }
        }

        public int MinimumSelectedItems
        {
            get { return minimumSelectedItems; }
        }
    }
}
