/*
 * Adapts an ASP.NET HttpSessionState to the non-generic IDictionary interface, forwarding every
 * operation to the session passed to the constructor. Keys must be strings. A null key throws on
 * every keyed member. Reads and Remove treat any other key as absent, while writes reject it.
 * Enumeration walks the session's key collection and looks each value up as it is read.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.SessionState;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
	public class SessionStateDictionary : IDictionary
	{
		// Fields
		private HttpSessionState innerStorage;
		
		// Methods
		public SessionStateDictionary(HttpSessionState innerStorage)
		{
			if (innerStorage == null)
			{
				throw new ArgumentNullException("innerStorage");
			}

			this.innerStorage = innerStorage;
		}

		public bool Contains(object key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			string stringKey = key as string;
			if (stringKey == null)
			{
				return false;
			}

			// A non-null value proves the key exists; only a miss needs the key scan below.
			if (innerStorage[stringKey] != null)
			{
				return true;
			}

			// The scan lets a key stored with a null value still count; it compares with
			// string.Equals, which is ordinal and case-sensitive.
			foreach (string keyName in innerStorage.Keys)
			{
				if (stringKey.Equals(keyName))
				{
					return true;
				}
			}

			return false;
		}

		public void Add(object key, object value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			string stringKey = key as string;
			// Writes reject non-string keys with ArgumentException, unlike reads and Remove, which
			// treat them as absent.
			if (stringKey == null)
			{
				throw new ArgumentException(Strings.ErrorParameterMustBeString, "key");
			}

			innerStorage.Add(stringKey, value);
		}

		public void Clear()
		{
			innerStorage.Clear();
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return new SessionStateEnumerator(innerStorage);
		}

		public void Remove(object key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			string stringKey = key as string;
			if (stringKey == null)
			{
				// A non-string key is ignored silently.
				return;
			}

			innerStorage.Remove(stringKey);
		}

		public object this[object key]
		{
			get
			{
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}

				string stringKey = key as string;
				if (stringKey == null)
				{
					// A non-string key reads as null, the same as a missing key.
					return null;
				}
				
				return innerStorage[stringKey];
			}

			set
			{
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}

				string stringKey = key as string;
				if (stringKey == null)
				{
					throw new ArgumentException(Strings.ErrorParameterMustBeString, "key");
				}	

				innerStorage[stringKey] = value;
			}
		}

		// Properties
		public ICollection Keys
		{
			get { return innerStorage.Keys; }
		}
	
		public ICollection Values
		{
			get
			{
				// A fresh snapshot in key enumeration order; later session changes do not show in
				// it.
				ArrayList values = new ArrayList();

				foreach (string keyName in innerStorage.Keys)
				{
					values.Add(innerStorage[keyName]);
				}

				return values;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public void CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if ((index < 0) || (index >= array.Length))
			{
				throw new ArgumentOutOfRangeException("index");
			}
			// Example: array length 5, index 3 and Count 3 give 6 > 5, so this throws; the items
			// written are DictionaryEntry values, so the array's element type must accept them.
			if ((index + Count) > array.Length)
			{
				throw new ArgumentException(Strings.ErrorDestinationArrayIsNotLong, "array");
			}

			int i = 0;
			foreach (DictionaryEntry entry in this)
			{
				array.SetValue(entry, index + i);
				i++;
			}
		}

		public int Count
		{
			get { return innerStorage.Count; }
		}

		public object SyncRoot
		{
			get { return innerStorage.SyncRoot; }
		}

		public bool IsSynchronized
		{
			get { return innerStorage.IsSynchronized; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Routes non-generic enumeration through SessionStateEnumerator, so foreach yields
			// DictionaryEntry items.
			return GetEnumerator();
		}
		
		// Nested Types
		private class SessionStateEnumerator : IDictionaryEnumerator
		{
			// Fields
			private HttpSessionState sessionState;
			/// <summary>
			/// Key, Value and Entry all read its Current, so they are meaningful only after
			/// MoveNext has returned true.
			/// </summary>
			private IEnumerator keyEnumerator;
				
			public SessionStateEnumerator(HttpSessionState sessionState) 
			{
				this.sessionState = sessionState;
				keyEnumerator = sessionState.Keys.GetEnumerator();
			}
		
			public object Key
			{
				get { return keyEnumerator.Current; }
			}

			public object Value
			{
				// Looks the value up in the session at each read rather than caching it.
				get { return sessionState[(string)keyEnumerator.Current]; }
			}
		
			public DictionaryEntry Entry
			{
				get { return new DictionaryEntry(Key, Value); }
			}
		
			public bool MoveNext()
			{
				return keyEnumerator.MoveNext();
			}
		
			public void Reset()
			{
				keyEnumerator.Reset();
			}
		
			public object Current
			{
				get { return Entry; }
			}
		}
	}
}
