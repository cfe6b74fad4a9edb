/*
 * Wraps delegates as an IEqualityComparer<T>, so callers can give collections or LINQ a custom
 * equality test and, optionally, a custom hash.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
    public class ShallowComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> comparer;
        private readonly Func<T, int> hash;

        /// <summary>
        /// Falls back to the object's own GetHashCode, which throws for a null T. The hash must
        /// agree with the comparer for dictionaries and Distinct to work.
        /// </summary>
        public ShallowComparer(Func<T, T, bool> comparer)
            : this(comparer, t => t.GetHashCode()) { }

        public ShallowComparer(Func<T, T, bool> initComparer, Func<T, int> initHash)
        {
            comparer = initComparer;
            hash = initHash;
        }

        public bool Equals(T x, T y)
        {
            return this.comparer(x, y);
        }

        public int GetHashCode(T obj)
        {
           return hash(obj);
        }
    }
}
