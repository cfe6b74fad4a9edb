/*
 * Keeps named items in a string-keyed dictionary behind the ADSI collection interface. Add stores
 * or replaces an item by name, while GetObject and Remove look an item up by name and throw a
 * DirectoryComException when the name is absent. Enumeration yields only the stored values, not
 * their names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Resources = Daldalio.Adaxes.Adsi.Resources;

using Interop = Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi.Resources;

using System.DirectoryServices.Protocols;

using Daldalio.Remoting;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	[Guid("71C8CA59-7AF8-4045-A70B-DBDC808DBB32")]
	[ComVisible(true)]
	public class AdsCollection : IADsCollection, IEnumerable
	{
		private IDictionary<string, object> dictionary;

		public AdsCollection()
		{
			this.dictionary = new Dictionary<string, object>();
		}

		/// <summary>
		/// Uses the caller's dictionary directly, not a copy, so changes made through either
		/// reference are seen by both; that dictionary's key comparer decides how names match.
		/// </summary>
		public AdsCollection(IDictionary<string, object> dictionary)
		{
			if (dictionary == null)
				throw new ArgumentNullException("dictionary");

			this.dictionary = dictionary;
		}

		public AdsCollection(int capacity)
		{
			this.dictionary = new Dictionary<string, object>(capacity);
		}

		protected internal IDictionary<string, object> InnerDictionary
		{
			get { return this.dictionary; }
		}

		public IEnumerator GetEnumerator()
		{
			return this.dictionary.Values.GetEnumerator();
		}

		public void Add(string itemName, object itemToAdd)
		{
			// Indexer assignment replaces an existing item of the same name instead of failing on
			// the duplicate.
			this.dictionary[itemName] = itemToAdd;
		}

		public void Remove(string itemToBeRemoved)
		{
			if (this.dictionary.ContainsKey(itemToBeRemoved))
			{
				this.dictionary.Remove(itemToBeRemoved);
			}
			else
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						Resources.AdsiStrings.ErrorItemNotExistInCollectionTemplate,
						itemToBeRemoved),
					-2147463163);
			}
		}

		public object GetObject(string itemName)
		{
			object result;

			if (this.dictionary.TryGetValue(itemName, out result))
			{
				return result;
			}
			else
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						Resources.AdsiStrings.ErrorItemNotExistInCollectionTemplate,
						itemName),
					-2147463163);
			}
		}
	}
}
