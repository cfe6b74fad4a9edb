/*
 * Removes string values that contain the tombstone marker and are valid DNs from Add and
 * Modification LDIF records. Attributes left without values are removed as well. When the last
 * attribute goes, the record itself is replaced by null. Other content types are left unchanged
 * and return false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Ldap;

#pragma warning disable SAXX5008	// Updates LDIF

namespace Daldalio.Adaxes.Utils.Ldif
{
	public class RemoveTombstoneDNsModifier : LdifRecordModifier
	{
		public override bool ModifyRecord(
			ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
		{
			bool modified = false;
			if (ldifRecord.Content.ContentType == LdifContentType.Add)
			{
				var content = (LdifAddContent)ldifRecord.Content;
				// Iterates backwards, so RemoveAt does not shift the indexes still to be visited.
				for (int index = content.Attributes.Count - 1; index >= 0; --index)
				{
					DirectoryAttribute attribute = content.Attributes[index];
					if (ProcessDirectoryAttribute(attribute))
					{
						modified = true;
						if (attribute.Count == 0)
						{
							content.Attributes.RemoveAt(index);
							if (content.Attributes.Count == 0)
							{
								// The caller's record is replaced with null and true is returned
								// at once, since nothing is left to process.
								ldifRecord = null;
								return true;
							}
						}
					}
				}
			}
			else if (ldifRecord.Content.ContentType == LdifContentType.Modification)
			{
				var content = (LdifModifyContent)ldifRecord.Content;
				for (int index = content.Modifications.Count - 1; index >= 0; --index)
				{
					DirectoryAttributeModification attribute = content.Modifications[index];
					if (ProcessDirectoryAttribute(attribute))
					{
						modified = true;
						if (attribute.Count == 0)
						{
							content.Modifications.RemoveAt(index);
							if (content.Modifications.Count == 0)
							{
								ldifRecord = null;
								return true;
							}
						}
					}
				}
			}
			return modified;
		}

		private static bool ProcessDirectoryAttribute(DirectoryAttribute attribute)
		{
			bool modified = false;
			for (int valueIndex = attribute.Count - 1; valueIndex >= 0; --valueIndex)
			{
				var stringValue = attribute[valueIndex] as string;
				// The case-insensitive substring test runs before DN.IsValid. Byte array values
				// are never removed, because the as-cast yields null for them.
				if (stringValue != null && stringValue.IndexOf(
					TombstoneObjectDNSubstring, StringComparison.OrdinalIgnoreCase) >= 0 &&
					DN.IsValid(stringValue))
				{
					attribute.RemoveAt(valueIndex);
					modified = true;
				}
			}
			return modified;
		}

		private const string TombstoneObjectDNSubstring = "\\0ADEL:";
	}
}
