/*
 * Presents an ADSI IAdmCollection as a mutable collection of IDirectoryObject. On the way out,
 * each raw IAdmTop is wrapped through the context's ObjectCreator. On the way in, each
 * IDirectoryObject is unwrapped back to its raw IAdmTop through IRawAdapteeProvider. Counting,
 * adding, clearing, creating and bulk updates go straight to the adaptee, while Contains and the
 * result of Remove are computed here.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    /// <summary>
    /// ADSI directory object collection adapter.
    /// </summary>
    [ServiceRegistration(typeof(IDirectoryObjectCollection))]
    public class DirectoryObjectCollection : BaseAdsiAdapter<IAdmCollection>, IDirectoryObjectCollection
    {
        /// <summary>
        /// Hides the base context behind the AdmTopAdapterContext type that the constructor takes,
        /// so ObjectCreator is reachable. The cast throws InvalidCastException if base.Context
        /// holds another type.
        /// </summary>
        protected new AdmTopAdapterContext Context => (AdmTopAdapterContext)base.Context;
        public DirectoryObjectCollection(IAdmCollection adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {

        }
        #region ICollection<IDirectoryObject> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// As an iterator, it reads nothing until enumeration starts. Each element is cast to
        /// IAdmTop and wrapped as it is yielded, so every pass produces new wrapper objects.
        /// </summary>
        public IEnumerator<IDirectoryObject> GetEnumerator()
        {
            var context = Context;
            foreach (IAdmTop item in Adaptee)
            {
                yield return CreateDirectoryObject(item, context);
            }
        }

        public int Count
        {
            get { return Adaptee.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(IDirectoryObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Adaptee.Add(ExtractAdmTop(item));
        }

        public void Clear()
        {
            Adaptee.Clear();
        }

        public bool Contains(IDirectoryObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            var admTopItem = ExtractAdmTop(item);
            // Membership is decided by matching GUID rather than by reference, using a linear scan
            // of the adaptee.
            foreach (IAdmTop admTop in Adaptee)
            {
                if (admTop.GUID == admTopItem.GUID)
                {
                    return true;
                }
            }
            return false;
        }

        public void CopyTo(IDirectoryObject[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            var adsiObjectsCount = Adaptee.Count;
            var context = Context;
            // Copies Count items starting at arrayIndex without first checking that they fit. With
            // 3 items and arrayIndex 2, slots 2 to 4 are filled, and an array shorter than 5
            // throws IndexOutOfRangeException partway through.
            for (int i = 0; i < adsiObjectsCount; ++i)
            {
                array[arrayIndex + i] = CreateDirectoryObject(Adaptee.GetObject(i), context);
            }
        }

        public bool Remove(IDirectoryObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            var admTopItem = ExtractAdmTop(item);
            // The result compares Count before and after the adaptee removal: 5 then 4 returns
            // true, and an unchanged count returns false.
            int countBefore = this.Count;
            Adaptee.Remove(admTopItem);
            return countBefore != this.Count;
        }

        #endregion

        #region IDirectoryObjectCollection Members

        public IDirectoryObject Create()
        {
            var createdAdmTop = Adaptee.Create();
            return CreateDirectoryObject(createdAdmTop, Context);
        }

        public IDirectoryObject Create(string objectType)
        {
            // Creates through CreateEx with the given object type and wraps the result in the same
            // way as every other returned item.
            var createdAdmTop = Adaptee.CreateEx(objectType);
            return CreateDirectoryObject(createdAdmTop, Context);
        }

        public void ClearCache()
        {
            Adaptee.ClearCache();
        }

        public IDirectoryObject GetObject(int index)
        {
            return CreateDirectoryObject(Adaptee.GetObject(index), Context);
        }

        /// <summary>
        /// Every element must be an adapter that exposes a raw IAdmTop. The whole array is
        /// unwrapped before the adaptee receives it in one call.
        /// </summary>
        public void UpdateItems(IDirectoryObject[] itemsToUpdate)
        {
            if (itemsToUpdate == null)
            {
                throw new ArgumentNullException("itemsToUpdate");
            }
            // Convert list of directory objects into array of IAdmTop interfaces.
            IAdmTop[] admTops = Array.ConvertAll(itemsToUpdate, ExtractAdmTop);
            Adaptee.UpdateItems(admTops);
        }

        #endregion
        /// <summary>
        /// Unwraps a directory object to its raw IAdmTop; an object that does not implement
        /// IRawAdapteeProvider&lt;IAdmTop&gt; throws InvalidCastException.
        /// </summary>
        private static IAdmTop ExtractAdmTop(IDirectoryObject directoryObject)
        {
            return ((IRawAdapteeProvider<IAdmTop>)directoryObject).Adaptee;
        }

        private static IDirectoryObject CreateDirectoryObject(IAdmTop admTop, AdmTopAdapterContext context)
        {
            return context.ObjectCreator.Create<IDirectoryObject>(admTop, context);
        }
    }
}
