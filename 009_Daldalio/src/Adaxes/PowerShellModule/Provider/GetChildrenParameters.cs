/*
 * Adds size limit and page size options to the item parameters for child listings. Both are copied
 * onto the directory searcher whenever this parameters object exists, zero values included.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class GetChildrenParameters : GetItemParameters
    {
        private int sizeLimit;
        private int pageSize;

        [Parameter]
        public int SizeLimit
        {
            get { return this.sizeLimit; }
            set { this.sizeLimit = value; }
        }

        [Parameter]
        public int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }
    }
}
