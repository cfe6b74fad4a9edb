using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents a collection of ADSI objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("96ED0DC9-A171-4017-992E-D12E8A77D4DA")]
    public sealed class AdmObjects : AdmMarshalByRefObject, IAdmObjects, IEnumerable, IEnumerable<IAdmTop>
    {
        private List<IAdmTop>? objects;

        /// <summary>
        /// Gets the number of objects in the collection.
        /// </summary>
        public int Count
        {
            get { return Objects.Count; }
        }

        /// <summary>
        /// Gets the object at the specified index.
        /// </summary>
        /// <param name="index">The index of the object to retrieve from the collection.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index" /> is less than 0, or greater than or equal to <see cref="Count" />.</exception>
        public IAdmTop GetObject(int index)
        {
            // Out-of-range indexes, including any index on an empty collection, are reported to
            // COM callers as a COM exception with this HRESULT.
            if (index < 0 || index >= Objects.Count)
            {
                throw new ComExceptionBuilder(-2147463160, null).CreateException();
            }
            return Objects[index];
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Objects.GetEnumerator();
        }

        #endregion

        #region IEnumerable<IAdmTop> Members

        /// <include file="doc/CommonDoc.xdoc" path="/doc/member[@name='IEnumerable.GetEnumerator']/*" />
        public IEnumerator<IAdmTop> GetEnumerator()
        {
            return Objects.GetEnumerator();
        }

        #endregion //IEnumerable Members

        /// <summary>
        /// The list is created on first access, so Count and enumeration work on a fresh instance
        /// and report zero items.
        /// </summary>
        private List<IAdmTop> Objects
        {
            get
            {
                if (this.objects is null)
                {
                    this.objects = [];
                }
                return this.objects;
            }
        }

        /// <summary>
        /// Nulls are rejected, so GetObject and enumeration never return null.
        /// </summary>
        internal void Add(IAdmTop obj)
        {
            if (obj is null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            Objects.Add(obj);
        }
    }
}
