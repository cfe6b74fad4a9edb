/*
 * Wraps an IEnumerator<T> in an AdmMarshalByRefObject. Every member forwards straight to the
 * wrapped enumerator, so iteration position, Reset behaviour and disposal all belong to that
 * object and nothing is buffered here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Local proxy for cross AppDomain enumeration.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class MarshalByRefEnumerator<T> : AdmMarshalByRefObject, IEnumerator<T>
    {
        private readonly IEnumerator<T> enumerator;

        public MarshalByRefEnumerator(IEnumerator<T> enumerator)
        {
            this.enumerator = enumerator;
        }

        public T Current
        {
            get { return enumerator.Current; }
        }

        object IEnumerator.Current
        {
            // The non-generic Current returns the same element as an object, boxing value types.
            get { return Current; }
        }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        public void Reset()
        {
            enumerator.Reset();
        }

        public void Dispose()
        {
            enumerator.Dispose();
        }
    }
}
