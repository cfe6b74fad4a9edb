using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.Basket
{
    /// <summary>
    /// Represents the content of the user basket.
    /// </summary>
    public class BasketContent
    {
        #region Fields
        private Guid[] objectIds;
        private long modifyTimestamp;
        #endregion //Fields


        #region Constructors
        /// <summary>
        /// Initializes a new empty basket content.
        /// </summary>
        public BasketContent()
        {
            // An empty array rather than null, so ObjectIds can always be enumerated; the
            // timestamp stays zero.
            this.objectIds = Array.Empty<Guid>();
        }

        /// <summary>
        /// Initializes a new basket content with the specified parameters.
        /// </summary>
        /// <param name="objectIds">The identifiers of objects.</param>
        /// <param name="modifyTimestamp">The modification timestamp.</param>
        public BasketContent(ICollection<Guid> objectIds, long modifyTimestamp)
        {
            // The identifiers are copied into a private array, so later changes to the caller's
            // collection do not change this basket content.
            this.objectIds = new Guid[objectIds.Count];
            objectIds.CopyTo(this.objectIds, 0);
            this.modifyTimestamp = modifyTimestamp;
        }
        #endregion //Constructors


        #region Properties
        /// <summary>
        /// Gets the modification timestamp.
        /// </summary>
        public long ModifyTimestamp
        {
            get { return this.modifyTimestamp; }
        }

        /// <summary>
        /// Gets the identifiers of objects.
        /// </summary>
        public IReadOnlyList<Guid> ObjectIds
        {
            // The array is returned typed as a read-only list; callers cannot change it through
            // this interface.
            get { return this.objectIds; }
        }
        #endregion //Properties
    }
}
