/*
 * Wraps three caller-supplied dictionaries of attribute types, object classes and content rules,
 * each keyed by OID, so that items can be checked, read and added through one object. The
 * dictionaries are held by reference, so every addition here is visible to their owner. Adds
 * ignore an OID that is already present and keep the existing item, and gets return null on a miss
 * instead of throwing.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System.Collections.Generic;

	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Interop.Adsi.Schema;
	using Resources = Adsi.Resources.Strings;
	using LdapSchemaItem = Directory.ServerInfo.LdapSchemaItem;

	internal class AddArtificialSchemaItemsContext
	{
		private Dictionary<string, NtdsAttributeType> attributeTypes;
		private Dictionary<string, NtdsObjectClass> objectClasses;
		private Dictionary<string, LdapContentRule> contentRules;

		public AddArtificialSchemaItemsContext(Dictionary<string, NtdsAttributeType> attributeTypes, Dictionary<string, NtdsObjectClass> objectClasses, Dictionary<string, LdapContentRule> contentRules)
		{
			this.attributeTypes = attributeTypes;
			this.objectClasses = objectClasses;
			this.contentRules = contentRules;
		}

		public bool HasAttribute(string oid)
		{
			return attributeTypes.ContainsKey(oid);
		}

		public bool HasObjectClass(string oid)
		{
			return objectClasses.ContainsKey(oid);
		}

		public NtdsObjectClass GetObjectClass(string oid)
		{
			NtdsObjectClass objectClass;
			if (!objectClasses.TryGetValue(oid, out objectClass))
			{
				return null;
			}

			return objectClass;
		}

		public void AddObjectClass(NtdsObjectClass objectClass)
		{
			// A duplicate OID is ignored, so the first object class registered under it stays in
			// place.
			if (objectClasses.ContainsKey(objectClass.ObjectIdentifier))
			{
				return;
			}

			objectClasses.Add(objectClass.ObjectIdentifier, objectClass);
		}

		public LdapContentRule GetContentRule(string oid)
		{
			LdapContentRule contentRule;
			if (!contentRules.TryGetValue(oid, out contentRule))
			{
				return null;
			}

			return contentRule;
		}

		/// <summary>
		/// Same first-wins rule as AddObjectClass, keyed by the content rule's ObjectIdentifier.
		/// </summary>
		public void AddContentRule(LdapContentRule contentRule)
		{
			if (contentRules.ContainsKey(contentRule.ObjectIdentifier))
			{
				return;
			}

			contentRules.Add(contentRule.ObjectIdentifier, contentRule);
		}

		/// <summary>
		/// Passes the real-to-artificial class link to every object class currently in the
		/// dictionary, so classes added later do not receive it.
		/// </summary>
		public void AddLinksToArtificialObjectClasses(string realObjectClass, string[] artificialObjectClasses)
		{
			foreach (var objectClass in objectClasses)
			{
				objectClass.Value.AddLinksToArtificialObjectClasses(realObjectClass, artificialObjectClasses);
			}
		}
	}
}
