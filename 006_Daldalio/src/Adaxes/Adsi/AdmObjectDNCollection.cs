using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// This class is meant to be used internally to support IADsMembers implementation. 
    /// Use the IADsMembers object to access item groups.
    /// </summary>
    [ComVisible(true)]
    public sealed class AdmObjectDNCollection : AdmMarshalByRefObject, IADsCollection, IEnumerable<IAdmTop>
    {
        private readonly bool pipelined;
        private readonly ClientContext clientContext;
        private readonly List<string> objectDNs;
        private readonly string server;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmObjectDNCollection"/> class.
        /// </summary>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Determines whether pipelined update should be performed to save changes.</param>
        /// <param name="objectDNs">DNs of objects.</param>
        /// <param name="server">Server to bind to.</param>
        public AdmObjectDNCollection(ClientContext clientContext, bool pipelined, IEnumerable<string> objectDNs, string server)
        {
            if (objectDNs == null)
            {
                throw new ArgumentNullException("objectDNs");
            }
            // The server is required because every DN in the collection is bound against this one
            // server.
            ExceptionHelper.ThrowIfNullOrEmpty(server, "server");

            this.pipelined = pipelined;
            this.clientContext = clientContext;
            // The DNs are copied, so later changes to the caller's sequence do not reach
            // enumeration.
            this.objectDNs = new List<string>(objectDNs);
            this.server = server;
        }

        #region IEnumerable<IAdmTop> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IADsCollection Members

        IEnumerator IADsCollection.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// <c>[NotSupported]</c> Adds an item to the collection.
        /// </summary>
        /// <param name="itemName">This parameter is ignored.</param>
        /// <param name="itemToAdd">This parameter is ignored.</param>
        /// <exception cref="NotSupportedException">The method is not supported.</exception>
        public void Add(string itemName, object itemToAdd)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// <c>[NotSupported]</c> Removes an item from the collection.
        /// </summary>
        /// <param name="itemToBeRemoved">This parameter is ignored.</param>
        /// <exception cref="NotSupportedException">The method is not supported.</exception>
        public void Remove(string itemToBeRemoved)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// <c>[NotSupported]</c> Gets an item from the collection.
        /// </summary>
        /// <param name="itemName">This parameter is ignored.</param>
        /// <returns>This method does not return a value.</returns>
        /// <exception cref="NotSupportedException">The method is not supported.</exception>
        public object GetObject(string itemName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator of objects corresponding to <see cref="AdmObjectDNCollection.objectDNs"/>.</returns>
        public IEnumerator<IAdmTop> GetEnumerator()
        {
            return new AdmObjectDNCollectionEnumerator(this);
        }
        #endregion

        private sealed class AdmObjectDNCollectionEnumerator : AdmMarshalByRefObject, IEnumerator<IAdmTop>
        {
            private readonly AdmObjectDNCollection parentCollection;
            private readonly IEnumerator<string> objectDNsEnumerator;
            private IAdmTop current;

            public AdmObjectDNCollectionEnumerator(AdmObjectDNCollection parentCollection)
            {
                this.parentCollection = parentCollection;
                this.objectDNsEnumerator = parentCollection.objectDNs.GetEnumerator();
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Each DN is bound lazily as the enumerator advances, so binding errors show up during
            /// iteration and not at construction time.
            /// </summary>
            public bool MoveNext()
            {
                while (objectDNsEnumerator.MoveNext())
                {
                    try
                    {
                        AdsPath objAdsPath = new AdsPath(parentCollection.server, objectDNsEnumerator.Current);
                        current = AdmObjectBinder.BindToObject(objAdsPath, parentCollection.clientContext, parentCollection.pipelined, null);
                        return true;
                    }
                    catch (COMException)
                    {
                        // We are OK with the situation when some values of collection are not accessible
                    }
                }

                current = null;
                return false;
            }

            public void Reset()
            {
                // This relies on the list enumerator supporting Reset, which is not guaranteed for
                // every IEnumerator.
                this.objectDNsEnumerator.Reset();
                this.current = null;
            }

            public IAdmTop Current
            {
                get 
                {
                    // Reading Current before MoveNext, after the end, or after Reset throws,
                    // because current is null in each of those states.
                    if (this.current == null)
                    {
                        throw new InvalidOperationException();
                    }
                    return this.current; 
                }
            }

            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    objectDNsEnumerator.Dispose();
                    current = null;
                }
            }
        }
    }
}
