/*
 * Group variant of the referenced-object info. It is written with the discriminator value held in
 * TypeName and adds group type and scope to the inherited fields.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	[Serializable]
	[Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
	public class DirectoryObjectReferenceReferencedGroupInfoDto : DirectoryObjectReferenceReferencedObjectInfoDto
	{
		public const string TypeName = "Group";
		public DirectoryGroupType GroupType { get; set; }
		public DirectoryGroupScope GroupScope { get; set; }
	}
}
