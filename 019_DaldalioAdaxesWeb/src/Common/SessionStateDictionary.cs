/*
 * Presents an HttpSessionState as a non-generic IDictionary whose keys must be strings. A null key
 * throws in every member. Non-string keys are handled differently by each member: Contains returns
 * false, Remove does nothing and the getter returns null, while Add and the setter throw
 * ArgumentException. Reads and writes go straight to the wrapped session, so the dictionary always
 * shows its current contents. Enumeration walks the session's keys and looks up each value only
 * when it is read.
 */
using System;
using System.Collections;
using System.Web.SessionState;

using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
   /// <summary>
   /// Implements IDictionary interface on top of HttpSessionState.
   /// Useful for converting legacy session dictionary to an IDictionary.
   /// </summary>
   public class SessionStateDictionary : IDictionary
   {
      /// <summary>
      /// The wrapped session. Nothing is cached here, so Count, Keys and lookups always reflect the
      /// session as it is now.
      /// </summary>
      private HttpSessionState _innerStorage;

      public SessionStateDictionary(HttpSessionState innerStorage)
      {
         if (innerStorage == null)
         {
            throw new ArgumentNullException("innerStorage");
         }

         _innerStorage = innerStorage;
      }

      #region IDictionary Members

      public bool Contains(object key)
      {
         if (key == null)
         {
            throw new ArgumentNullException("key");
         }

         string keyString = key as string;
         if (keyString == null)
         {
            // In fact, always false in our case
            return false;
         }

         // A non-null value proves the key exists. A null result may mean either a missing key or
         // a stored null, so the key list is searched next.
         if (_innerStorage[keyString] != null)
         {
            return true;
         }

         // Session state may contain a key with its value set to null.
         foreach (string itemKey in _innerStorage.Keys)
         {
            // string.Equals compares ordinally and case-sensitively here, so the key must match a
            // stored key exactly to be found.
            if (keyString.Equals(itemKey))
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

         string keyString = key as string;
         if (keyString == null)
         {
            // Unlike Contains and Remove, which quietly tolerate non-string keys, adding one is
            // rejected.
            throw new ArgumentException(Strings.ErrorParameterMustBeString, "key");
         }

         _innerStorage.Add(keyString, value);
      }

      public void Clear()
      {
         _innerStorage.Clear();
      }

      public IDictionaryEnumerator GetEnumerator()
      {
         return new SessionStateEnumerator(_innerStorage);
      }

      public void Remove(object key)
      {
         if (key == null)
         {
            throw new ArgumentNullException("key");
         }

         string keyString = key as string;
         if (keyString == null)
         {
            // A non-string key cannot be stored in the session, so there is nothing to remove.
            return;
         }

         _innerStorage.Remove(keyString);
      }

      public object this[ object key]
      {
         get
         {
            if (key == null)
            {
               throw new ArgumentNullException("key");
            }

            string keyString = key as string;
            if (keyString == null)
            {
               // A non-string key is treated like a missing key and yields null.
               return null;
            }

            return _innerStorage[keyString];
         }
         set
         {
            if (key == null)
            {
               throw new ArgumentNullException("key");
            }

            string keyString = key as string;
            if (keyString == null)
            {
               throw new ArgumentException(Strings.ErrorParameterMustBeString, "key");
            }

            _innerStorage[keyString] = value;
         }
      }

      public ICollection Keys
      {
         // Returns the session's own live key collection, not a copy.
         get { return _innerStorage.Keys; }
      }

      public ICollection Values
      {
         get
         {
            // Uncommon uses

            ArrayList values = new ArrayList();

            // Builds a snapshot list in key order. Later changes to the session do not show up in
            // it.
            foreach (string key in _innerStorage.Keys)
            {
               values.Add(_innerStorage[key]);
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

      #endregion

      #region ICollection Members

      public void CopyTo(Array array, int index)
      {
         if (array == null)
         {
            throw new ArgumentNullException("array");
         }

         // The index must fall within the array, from 0 to Length - 1.
         if (index < 0 || index >= array.Length)
         {
            throw new ArgumentOutOfRangeException("index");
         }

         // Example: with an array of length 5, index 3 and a Count of 3, 3 + 3 = 6 > 5, so this
         // throws.
         if (index + this.Count > array.Length)
         {
            throw new ArgumentException(Strings.ErrorDestinationArrayIsNotLong, "array");
         }

         int i = 0;
         foreach (DictionaryEntry entry in this)
         {
            // Each slot receives a boxed DictionaryEntry, so the array's element type must accept
            // one.
            array.SetValue(entry, index + i);
            ++i;
         }
      }

      public int Count
      {
         get { return _innerStorage.Count; }
      }

      public object SyncRoot
      {
         get { return _innerStorage.SyncRoot; }
      }

      public bool IsSynchronized
      {
         get { return _innerStorage.IsSynchronized; }
      }

      #endregion

      #region IEnumerable Members

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }

      #endregion

      /// <summary>
      /// Moves through the session's key enumerator and fetches each key's value from the session
      /// on demand.
      /// </summary>
      private class SessionStateEnumerator : IDictionaryEnumerator
      {
         HttpSessionState _sessionState;
         IEnumerator _keyEnumerator;

         public SessionStateEnumerator(HttpSessionState sessionState)
         {
            _sessionState = sessionState;
            // The key enumerator is taken once, here. Reset and MoveNext delegate to it.
            _keyEnumerator = sessionState.Keys.GetEnumerator();
         }

         #region IDictionaryEnumerator Members

         public object Key
         {
            get { return _keyEnumerator.Current; }
         }

         /// <summary>
         /// The session is looked up each time Value is read, so the result is the value held at
         /// that moment.
         /// </summary>
         public object Value
         {
           // Access to current element may throw InvalidOperationException.
           // It's ok because it's the correct behaviour.
            get { return _sessionState[(string)_keyEnumerator.Current]; }
         }

         public System.Collections.DictionaryEntry Entry
         {
            get
            {
               // Boxes structure into object and throws away the result.
               // This means that additional copy operation is performed.
               // We can't help much here.
               // Current property uses Entry property implementation to avoid
               // Entry property using Current property implementation.
               return new DictionaryEntry(Key, Value);
            }
         }

         #endregion

         #region IEnumerator Members

         public bool MoveNext()
         {
            return _keyEnumerator.MoveNext();
         }

         public void Reset()
         {
            _keyEnumerator.Reset();
         }

         public object Current
         {
            // Current returns the boxed Entry, which is why the foreach in CopyTo can cast each
            // item to DictionaryEntry.
            get { return Entry; }
         }

         #endregion
      }
   }
}
