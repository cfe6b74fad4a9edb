/*
 * Rewrites LDIF records so that an added object takes the DN stored in its own distinguishedName
 * attribute, and later records naming the old DN follow it. An add record whose attribute lies
 * outside baseContainerDn only loses that attribute. fixDNMap persists across calls, so one
 * instance must see a stream's records in order, with each add before any record naming the same
 * DN.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Utils.Ldif
{
	public class FixDNWithUnsafeCharsModifier : LdifRecordModifier
	{
		public FixDNWithUnsafeCharsModifier(string baseContainerDn)
		{
			this.baseContainerDn = baseContainerDn;
		}

		public override bool ModifyRecord(ref LdifRecord ldifRecord, ILdifRecordModifierContext context)
		{
			if (ldifRecord.Content.ContentType == LdifContentType.Add)
			{
				var content = (LdifAddContent)ldifRecord.Content;
				var distinguishedName = (string)GetAttributeValue(content.Attributes, "distinguishedName", typeof(string));
				if (distinguishedName == null)
				{
					return false;
				}

				// This is a case-insensitive suffix test only: 'CN=a,OU=b,DC=c' passes for a base
				// of 'OU=b,DC=c'.
				if (!distinguishedName.EndsWith(baseContainerDn, StringComparison.OrdinalIgnoreCase))
				{
					var distinguishedNameAttr = GetAttribute(content.Attributes, "distinguishedName");
					if (distinguishedNameAttr != null)
					{
						content.Attributes.Remove(distinguishedNameAttr);
					}

					return true;
				}

				if (!StringComparer.OrdinalIgnoreCase.Equals(ldifRecord.DN, distinguishedName))
				{
					fixDNMap[ldifRecord.DN] = distinguishedName;
					ldifRecord = new LdifRecord(distinguishedName, content);
					return true;
				}

				return false;
			}

			if (fixDNMap.TryGetValue(ldifRecord.DN, out string newDN))
			{
				ldifRecord = new LdifRecord(newDN, ldifRecord.Content);
				return true;
			}

			return false;
		}

		private readonly string baseContainerDn;
		/// <summary>
		/// This map uses the default case-sensitive comparer, so a later record's DN must match the
		/// add record's DN exactly to be renamed.
		/// </summary>
		private readonly Dictionary<string, string> fixDNMap = new Dictionary<string, string>();
	}
}
