/*
 * Shared base for requests that act on a result iterator, adding one iterator element to the
 * common Request fields. Derived requests pass the iterator, request ID and execution mode through
 * these constructors. Equals and GetHashCode extend the base request comparison with the iterator.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    public abstract class BasicIterationRequest : Request
    {
        private ResultsIterator iterator;

        protected BasicIterationRequest()
        {
        }
        /// <summary>
        /// Uses no request ID and ExecutionMode.None.
        /// </summary>
        protected BasicIterationRequest(ResultsIterator iterator)
            : this(iterator, null, ExecutionMode.None)
        {
        }
        protected BasicIterationRequest(ResultsIterator iterator, string requestId, ExecutionMode executionMode)
            : base(requestId, executionMode)
        {
            // Only the constructors reject a null iterator; the parameterless constructor and the
            // setter still allow null.
            if (iterator == null)
            {
                throw new ArgumentNullException("iterator");
            }
            this.iterator = iterator;
        }

        [XmlElement(ElementName = "iterator")]
        public ResultsIterator Iterator
        {
            get { return this.iterator; }
            set { iterator = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }

            BasicIterationRequest cast = obj as BasicIterationRequest;
            if (cast == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // object.Equals treats two null iterators as equal.
            return object.Equals(Iterator, cast.Iterator);
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^
                (Iterator == null ? 0 : Iterator.GetHashCode()) ^
                -16923290);
        }
    }
}
