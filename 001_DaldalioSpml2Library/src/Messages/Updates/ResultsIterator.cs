using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// ResultsIterator class.
    /// </summary>
    [Serializable]
    public class ResultsIterator
        : Extensible
    {
        /// <summary>
        /// The id may stay null; it is written as the "ID" attribute only when set.
        /// </summary>
        private string id;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsIterator"/> class.
        /// </summary>
        public ResultsIterator()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsIterator"/> class.
        /// </summary>
        /// <param name="id">Unique identifier for the iterator. This is set by the provider.</param>
        public ResultsIterator(
            string id)
        {
            this.id = id;
        }
        #endregion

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

            var target = obj as ResultsIterator;

            if (target == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // The id is compared ordinally, so case differences count as different iterators.
            return StringComparer.Ordinal.Equals(Id, target.Id);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // A null Id adds 0 to the hash, matching the null-equals-null behaviour of the ordinal
            // comparer.
            return base.GetHashCode()
                   ^ (Id == null ? 0 : StringComparer.Ordinal.GetHashCode(Id))
                   ^ -490209302;
        }

        #region Public properties

        /// <summary>
        /// Gets or sets unique identifier for the iterator. This is set by the provider.
        /// </summary>
        /// <value>Unique identifier for the iterator. This is set by the provider.</value>
        [XmlAttribute(AttributeName = "ID")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        #endregion
    }
}
