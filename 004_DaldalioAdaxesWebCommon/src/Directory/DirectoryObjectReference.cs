using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Represents a reference to an object.
    /// </summary>
    public abstract class DirectoryObjectReference
    {
		/// <summary>
		/// Gets referenced object information.
		/// Optimizes performance.
		/// </summary>
		[JsonProperty("$$refObjectInfo")]
		public abstract DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			// Serialized under the name "$$refObjectInfo" rather than the property name.
			get;
		}
        /// <summary>
        /// Gets reference type.
        /// </summary>
        public abstract DirectoryObjectReferenceType ReferenceType
        {
            get;
        }
    }
}
