/*
 * Presents a read-only list of schema extensions as a collection addressed by extension name, in
 * which each extension appears as a QualifierCollection of its values. Both lookup by name and
 * enumeration create these wrappers on demand rather than caching them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.GlobalSchema;
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Directory.GlobalSchema
{
	internal class QualifiersCollection : SchemaItemsCollection
	{
		private const int E_ADS_UNKNOWN_OBJECT = unchecked((int)0x80005004);

		public QualifiersCollection(
			ReadOnlyCollection<LdapSchemaExtension> items)
		{
			if (items == null)
				throw new ArgumentNullException("items");
			this.items = items;
		}


		public override int Count
		{
			get { return items.Count; }
		}


		/// <summary>
		/// Returns a wrapper for the first extension whose Name matches ignoring case. If none
		/// matches, it throws a COM exception carrying E_ADS_UNKNOWN_OBJECT.
		/// </summary>
		public override object GetObject(string itemName)
		{
			foreach (var item in items)
			{
				if (String.Equals(itemName, item.Name, StringComparison.OrdinalIgnoreCase))
					return new QualifierCollection(item);
			}
			throw new ComExceptionBuilder(
				E_ADS_UNKNOWN_OBJECT, null).CreateException();
		}


		public override IEnumerator GetEnumerator()
		{
			return new QualifiersEnumerator(items);
		}


		ReadOnlyCollection<LdapSchemaExtension> items;
	}


	internal class QualifiersEnumerator : IEnumerator
	{
		public QualifiersEnumerator(
			IEnumerable<LdapSchemaExtension> collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			this.enumerator = collection.GetEnumerator();
		}

		public bool MoveNext()
		{
			return enumerator.MoveNext();
		}

		public void Reset()
		{
			enumerator.Reset();
		}

		public object Current
		{
			// Each read of Current creates a new QualifierCollection, so two reads at the same
			// position give different objects over the same extension.
			get { return new QualifierCollection(enumerator.Current); }
		}


		private System.Collections.Generic.IEnumerator<LdapSchemaExtension> enumerator;
	}
}
