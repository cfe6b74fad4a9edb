/*
 * Describes the object behind a reference (type, DN, GUID, SID, display name). Its polymorphic
 * attributes let the group-specific subclass round-trip with a discriminator.
 * ReferencedObjectInfoDto repeats the same five fields without polymorphism and without the
 * ignored recipient value.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	[Serializable]
	[JsonPolymorphic]
	[JsonDerivedType(typeof(DirectoryObjectReferenceReferencedGroupInfoDto), DirectoryObjectReferenceReferencedGroupInfoDto.TypeName)]
	[Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
	public class DirectoryObjectReferenceReferencedObjectInfoDto
	{
		public string ObjectType { get; set; }
		public string DN { get; set; }
		public Guid Guid { get; set; }
		public Sid Sid { get; set; }
		public string DisplayName { get; set; }
		/// <summary>
		/// Kept only in memory; it is never read from or written to JSON.
		/// </summary>
		[JsonIgnore]
		public long RecipientTypeDetails { get; set; }
	}

	public class ReferencedObjectInfoDto
	{
		public string ObjectType { get; set; }
		public string DN { get; set; }
		public Guid Guid { get; set; }
		public Sid Sid { get; set; }
		public string DisplayName { get; set; }
	}
}
