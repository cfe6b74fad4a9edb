using System;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// BasicIterationRequest class.
    /// </summary>
    public abstract class BasicIterationRequest
        : Request
    {
        #region Internal members

        /// <summary>
        /// Only the parameterless constructor leaves this null; the other constructors and the
        /// setter refuse null.
        /// </summary>
        private ResultsIterator iterator;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicIterationRequest"/> class.
        /// </summary>
        protected BasicIterationRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicIterationRequest"/> class.
        /// </summary>
        /// <param name="iterator">An iterator element for the iteration.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when iterator value is null.</exception>
        protected BasicIterationRequest(
            ResultsIterator iterator)
            : this(iterator, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicIterationRequest"/> class.
        /// </summary>
        /// <param name="iterator">An iterator element for the iteration.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <param name="executionMode">Execution mode for the current request.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when iterator value is null.</exception>
        protected BasicIterationRequest(
            ResultsIterator iterator,
            string requestId,
            ExecutionMode executionMode)
            : base(requestId, executionMode)
        {
            // Null is rejected here, after the base constructor has already run.
            if (iterator == null)
            {
                throw new ArgumentNullException("iterator");
            }

            this.iterator = iterator;
        }
        #endregion

        #region Object overridden methods

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// True if current object is equal to the specified object; otherwise, false.
        /// </returns>
        /// <seealso cref="object.Equals(object)"/>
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

            var target = obj as BasicIterationRequest;

            if (target == null)
            {
                return false;
            }

            // Base equality runs after the type check, so the request id and mode must also match.
            if (!base.Equals(obj))
            {
                return false;
            }

            // Iterators compare by value through ResultsIterator.Equals, not by reference.
            return object.Equals(Iterator, target.Iterator);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // The fixed constant keeps this hash apart from other Request types with the same base
            // fields.
            return base.GetHashCode()
                ^ (Iterator == null ? 0 : Iterator.GetHashCode())
                ^ -495812012;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets an iterator element for the iteration.
        /// </summary>
        /// <value>An iterator element for the iteration.</value>
        /// <exception cref="ArgumentNullException">Exception is thrown when value being set is null.</exception>
        [System.Xml.Serialization.XmlElement(ElementName = "iterator")]
        public ResultsIterator Iterator
        {
            get { return iterator; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                iterator = value;
            }
        }
        #endregion
    }
}
