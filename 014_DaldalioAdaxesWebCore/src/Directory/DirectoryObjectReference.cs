using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	/// <summary>
	/// Defines the interface for a reference to a directory object.
	/// </summary>
	public abstract class DirectoryObjectReference
	{
		/// <summary>
		/// Gets information about referenced object.
		/// </summary>
		[JsonProperty("$$refObjectInfo")]
		public abstract DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo { get; }

		/// <summary>
		/// JSON discriminator. DirectoryObjectReferenceJsonConverter reads it to pick the concrete
		/// class.
		/// </summary>
		public abstract DirectoryObjectReferenceType ReferenceType { get; }
	}
}
