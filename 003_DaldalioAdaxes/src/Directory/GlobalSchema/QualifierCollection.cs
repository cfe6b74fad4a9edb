/*
 * Exposes the values of one LdapSchemaExtension as a schema item collection. Count and enumeration
 * pass straight through to its Values list.
 */
using System;
using System.Collections;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Directory.GlobalSchema
{
	internal class QualifierCollection : SchemaItemsCollection
	{
		private const int E_ADS_PROPERTY_NOT_SET = unchecked((int)0x80005005);

		public QualifierCollection(LdapSchemaExtension item)
		{
			if (item == null)
				throw new System.ArgumentNullException("item");
			this.item = item;
		}

		public override int Count
		{
			get { return item.Values.Count; }
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			return item.Values.GetEnumerator();
		}

		/// <summary>
		/// When any value matches itemName ignoring case, returns the caller's own itemName rather
		/// than the stored spelling. With no match it throws a COM exception carrying
		/// E_ADS_PROPERTY_NOT_SET.
		/// </summary>
		public override object GetObject(string itemName)
		{
			foreach (string valueItem in item.Values)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(valueItem, itemName))
					return itemName;
			}
			throw new ComExceptionBuilder(E_ADS_PROPERTY_NOT_SET, null).CreateException();
		}


		private LdapSchemaExtension item;
	}
}
