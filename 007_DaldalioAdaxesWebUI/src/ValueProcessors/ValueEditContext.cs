/*
 * Extends the view context with whether the edited object is bound, copied once from
 * BoundDirectoryObjectInfo when the context is built.
 */
using System;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class ValueEditContext : ValueViewContext
    {
        private readonly bool isObjectBound;

        public ValueEditContext(BoundDirectoryObjectInfo objectInfo) : base(objectInfo)
        {
            if (objectInfo == null)
            {
                throw new ArgumentNullException("objectInfo");
            }

            // Captured at construction, so later changes on objectInfo are not seen through this
            // context.
            this.isObjectBound = objectInfo.IsObjectBound;
        }

        public bool IsObjectBound
        {
            get { return this.isObjectBound; }
        }
    }
}
