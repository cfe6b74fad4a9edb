/*
 * Represents a reference to a directory object known only by an identifier string, with optional
 * referenced-object info and a detailed display name. ToString returns the identifier, and the
 * reference type is always UnknownObject.
 */
using Daldalio.Adaxes.Utils;

using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class UnknownDirectoryObjectReference : DirectoryObjectReference
	{
		public UnknownDirectoryObjectReference(string identifier, DirectoryObjectReferenceReferencedObjectInfo refObjectInfo, string detailedDisplayName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(identifier, "identifier");
			this.identifier = identifier;
			this.refObjectInfo = refObjectInfo;
			this.detailedDisplayName = detailedDisplayName;
		}

		public override DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			get { return refObjectInfo; }
		}

		public override DirectoryObjectReferenceType ReferenceType
		{
			get { return DirectoryObjectReferenceType.UnknownObject; }
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return identifier;
		}

		public string Identifier { get { return identifier; } }

		/// <summary>
		/// Json.NET serializes this under the name given in the attribute instead of the property
		/// name. The value may be null, since the constructor does not check it.
		/// </summary>
		[JsonProperty("$$detailedDisplayName")]
		public string DetailedDisplayName { get { return detailedDisplayName; } }

		private string identifier;
		private DirectoryObjectReferenceReferencedObjectInfo refObjectInfo;
		private string detailedDisplayName;
	}
}
