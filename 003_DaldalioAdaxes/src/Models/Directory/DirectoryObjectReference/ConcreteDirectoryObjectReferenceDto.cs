/*
 * Wraps one directory object key as a reference DTO and answers SID, GUID and DN lookups for it.
 * Each lookup first checks whether the key itself is of the matching kind. Otherwise it falls back
 * to the optional referenced-object info, and returns null when neither one supplies the value.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	[Serializable]
	public class ConcreteDirectoryObjectReferenceDto : DirectoryObjectReferenceDto
	{
		/// <summary>
		/// Set once in the constructor and never null after it, so Id, ToString and the key type
		/// checks below can use it without a null guard.
		/// </summary>
		private readonly DirectoryObjectKey key;
		
		[Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
		private DirectoryObjectReferenceReferencedObjectInfoDto refObjectInfo;
		
		public ConcreteDirectoryObjectReferenceDto(DirectoryObjectKey id)
		{
			ExceptionHelper.ThrowIfNull(id, nameof(id));

			this.key = id;
		}

		public override DirectoryObjectReferenceType ReferenceType => DirectoryObjectReferenceType.DirectoryObject;

		[Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public DirectoryObjectReferenceReferencedObjectInfoDto RefObjectInfo
		{
			get { return this.refObjectInfo; }
			set { this.refObjectInfo = value; }
		}
		
		/// <summary>
		/// The clone gets the same key and the same RefObjectInfo instance as the original, so both
		/// objects share one info object.
		/// </summary>
		public override DirectoryObjectReferenceDto Clone()
			=> new ConcreteDirectoryObjectReferenceDto(key)
			{
				RefObjectInfo = refObjectInfo,
				DisplayName = DisplayName,
			};

		[JsonPropertyName("id")]
		public DirectoryObjectKey Id => key;

		public override string ToString()
		{
			return this.key.ToString();
		}
		
		/// <summary>
		/// Example: a SidDirectoryObjectKey returns its own SID. A GUID or DN key returns the
		/// info's Sid, or null when there is no info.
		/// </summary>
		public Sid GetObjectSid()
		{
			if (this.key is SidDirectoryObjectKey sidKey)
			{
				return sidKey.ObjectSid;
			}

			return refObjectInfo?.Sid;
		}

		/// <summary>
		/// A GUID key wins. Otherwise the info's Guid is returned as stored, which is a
		/// non-nullable value that may still be Guid.Empty.
		/// </summary>
		public Guid? GetObjectGuid()
		{
			if (this.key is GuidDirectoryObjectKey guidKey)
			{
				return guidKey.ObjectGuid;
			}
			
			if (refObjectInfo != null)
			{
				return refObjectInfo.Guid;
			}

			return null;
		}

		/// <summary>
		/// The info's DN is parsed only when it is neither null nor empty; in that case the method
		/// returns null.
		/// </summary>
		public DN GetObjectDN()
		{
			if (this.key is DNDirectoryObjectKey dnKey)
			{
				return dnKey.GetDN();
			}
			
			if (this.refObjectInfo != null && !string.IsNullOrEmpty(refObjectInfo.DN))
			{
				return new DN(refObjectInfo.DN);
			}

			return null;
		}
	}
}
