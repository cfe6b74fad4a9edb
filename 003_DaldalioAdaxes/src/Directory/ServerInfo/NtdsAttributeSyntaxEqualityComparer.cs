using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
    /// <summary>
    /// Compares Windows-specific attribute types for equality.
    /// </summary>
    /// <remarks>
    /// The use of singleton pattern is not an by-hand optimization, but a requirement
    /// of the .NET Framework.
    /// These equality comparers are to be used in a shared cache which is a 
    /// member of NtdsSchema. The problem is that all unserialized instances of NtdsSchema
    /// cannot export a shared cache to the remote system. This results in a serious memory
    /// consumption due to the unnessessary copies of the NtdsSchema instance.
    /// Using a singleton equalitycomparer is the solution of this one.
    /// </remarks>
    internal sealed class NtdsAttributeSyntaxEqualityComparer
        : IEqualityComparer<NtdsAttributeSyntax>
    {
        // singleton cache
        private static IEqualityComparer<NtdsAttributeSyntax> instance =
            new NtdsAttributeSyntaxEqualityComparer();
    
        /// <summary>
        /// Private so that the shared Instance is the only comparer, which keeps every cache keyed
        /// by it using the same instance.
        /// </summary>
        private NtdsAttributeSyntaxEqualityComparer()
        {
        }
    
        /// <summary>
        /// Gets an instance of this type.
        /// </summary>
        public static IEqualityComparer<NtdsAttributeSyntax> Instance
        {
            get
            {
                return instance;
            }
        }

        #region IEqualityComparer Members

        public bool Equals(NtdsAttributeSyntax x, NtdsAttributeSyntax y)
        {
            // Covers two nulls and the same object, so the null checks below only see one null
            // side.
            if (object.ReferenceEquals(x, y) == true)
            {
                return true;
            }

            if (x == null)
            {
                return false;
            }

            if (y == null)
            {
                return false;
            }

            // Two syntaxes are equal only when the oM syntax number, the syntax OID and the oM
            // object class all match; GetHashCode mixes the same three values and must stay in
            // step with this.
            if (x.XomSyntax != y.XomSyntax)
            {
                return false;
            }

            if (string.Equals(x.ObjectIdentifier, y.ObjectIdentifier, StringComparison.Ordinal) == false)
            {
                return false;
            }

            // Ordinal compare, so a null object class equals only another null.
            if (string.Equals(x.XomObjectClass, y.XomObjectClass, StringComparison.Ordinal) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws on null instead of returning a hash, so null keys cannot go into a hashed
        /// collection that uses this comparer.
        /// </summary>
        public int GetHashCode(NtdsAttributeSyntax obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            int hash = -76438429;

            // ObjectIdentifier is assumed non-null here; a null OID throws NullReferenceException.
            hash ^= obj.ObjectIdentifier.GetHashCode();
            hash ^= obj.XomSyntax;

            string ocl = obj.XomObjectClass;
            // A missing object class adds nothing to the hash, which matches Equals treating two
            // nulls as equal.
            if (ocl != null)
            {
                hash ^= ocl.GetHashCode();
            }

            return hash;
        }

        #endregion
    }
}
