/*
 * Reference to an object that was not resolved, kept as a non-empty identifier string with
 * optional object info and a detailed display name.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	/// <summary>
	/// Unknown object means that the referenced object is not resolved.
	/// </summary>
	public class UnknownDirectoryObjectReference : DirectoryObjectReference
	{
		private readonly string identifier;
		private readonly DirectoryObjectReferenceReferencedObjectInfo refObjectInfo;
		private readonly string detailedDisplayName;

		/// <summary>
		/// Only the identifier is validated; refObjectInfo and detailedDisplayName may be null.
		/// </summary>
		public UnknownDirectoryObjectReference(string identifier, DirectoryObjectReferenceReferencedObjectInfo refObjectInfo, string detailedDisplayName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(identifier, "identifier");

			this.identifier = identifier;
			this.refObjectInfo = refObjectInfo;
			this.detailedDisplayName = detailedDisplayName;
		}

		/// <summary>
		/// Gets information about referenced object.
		/// </summary>
		public override DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			get { return refObjectInfo; }
		}

		public override DirectoryObjectReferenceType ReferenceType
		{
			get { return DirectoryObjectReferenceType.UnknownObject; }
		}

		public override string ToString()
		{
			// Returns the raw identifier, matching how the other reference kinds expose their key
			// or template text.
			return identifier;
		}

		public string Identifier
		{
			get { return identifier; }
		}

		/// <summary>
		/// Serialized under "$$detailedDisplayName", alongside the "$$refObjectInfo" name the base
		/// class gives the object info.
		/// </summary>
		[JsonProperty("$$detailedDisplayName")]
		public string DetailedDisplayName
		{
			get { return detailedDisplayName; }
		}
	}
}
