using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	/// <summary>
	/// The filter that specifies the object ids of the list view items that a list 
	/// view subscriber does not need.
	/// </summary>
	public class HiddenObjectIdsListViewItemFilter : ListViewItemFilter
	{
		#region Fields (1) 

		/// <summary>
		/// A set gives constant-time lookups and collapses duplicate ids passed to the constructor.
		/// </summary>
		private readonly HashSet<Guid> objectIds;

		#endregion Fields 

		#region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="HiddenObjectIdsListViewItemFilter"/> class.
        /// </summary>
        /// <param name="objectIds">The id of excluded objects.</param>
        public HiddenObjectIdsListViewItemFilter(Guid[] objectIds)
        {
            ExceptionHelper.ThrowIfNull(objectIds, "objectIds");

            this.objectIds = new HashSet<Guid>(objectIds);
        }

		#endregion Constructors 

		#region Properties (1) 

        /// <summary>
        /// Gets the type of the filter.
        /// </summary>
        /// <value>The type of the filter.</value>
        public override ListViewItemFilterType FilterType
        {
            get
            {
                return ListViewItemFilterType.HiddenObjectIds;
            }
        }

		#endregion Properties 

		#region Methods (1) 

        /// <summary>
        /// Determines whether the specified item does not 
        /// belongs to the list view subscriber's set of excluded objects.
        /// </summary>
        /// <param name="item">The item, which subject the filter.</param>
        public override bool DoesItemMeet(ListItem item)
        {
            if (item == null)
            {
	            throw new ArgumentNullException("item");
            }

	        // Items that are not directory objects never pass this filter, so they are hidden too.
	        if (item.EntityType != ListViewEntryType.DirectoryObject)
	        {
                return false;
	        }

        	// The cast relies on every directory object entry carrying a DirectoryObjectDto as its
        	// entity.
        	DirectoryObjectDto directoryObject = (DirectoryObjectDto) item.Entity;
            return !this.objectIds.Contains(directoryObject.Guid);
        }

	    #endregion Methods 
	}
}
