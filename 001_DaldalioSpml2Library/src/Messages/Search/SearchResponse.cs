/*
 * Returns search results: the matching PSOs and, optionally, an iterator for further results. The
 * list constructors always report StatusCode.Success. The error constructor passes an error code
 * and message to Response and leaves both results unset. Equals compares the PSO collections
 * through CollectionEqualityComparer and the iterators by value, on top of the base response
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Search
{
    [XmlRootAttribute(ElementName = ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
    [Serializable()]
    public class SearchResponse : Response
    {
        public const string ElementName = "searchResponse";

        private Collection<Pso> psos;

        private ResultsIterator iterator;

        public SearchResponse()
        {
        }

        /// <summary>
        /// No iterator and no request ID.
        /// </summary>
        public SearchResponse(IList<Pso> psos)
            : this(psos, null, null)
        {
        }

        public SearchResponse(IList<Pso> psos, ResultsIterator iterator)
            : this(psos, iterator, null)
        {
        }

        public SearchResponse(IList<Pso> psos, ResultsIterator iterator, string requestId)
            : base(StatusCode.Success, requestId)
        {
            // PSOs are copied one by one into a new Collection, so the response does not share the
            // caller's list; null leaves the collection unset.
            if (psos != null)
            {
                this.psos = new Collection<Pso>();
                foreach (Pso pso in psos)
                {
                    this.psos.Add(pso);
                }
            }

            this.iterator = iterator;
        }

        public SearchResponse(ErrorCode errorCode, string errorMessage, string requestId)
            : base(errorCode, errorMessage, requestId)
        {
        }


        [XmlElement(ElementName = "pso")]
        public Collection<Pso> Psos
        {
            // Returns an empty collection rather than null when nothing was set, and keeps it for
            // later reads.
            get
            {
                if (psos == null)
                {
                    psos = new Collection<Pso>();
                }
                return psos;
            }
            set { psos = value; }
        }

        [XmlElement(ElementName = "iterator")]
        public ResultsIterator Iterator
        {
            get { return iterator; }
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

            SearchResponse cast = obj as SearchResponse;
            if (cast == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            CollectionEqualityComparer<Pso> cec = new CollectionEqualityComparer<Pso>();
            // Both sides go through the Psos getter, so an unset list and an empty one compare
            // equal.
            if (!cec.AreEquivalent(Psos, cast.Psos))
            {
                return false;
            }

            // Exactly one null iterator makes the responses unequal; two nulls pass, and otherwise
            // ResultsIterator.Equals decides.
            if (Iterator == null || cast.Iterator == null)
            {
                if (Iterator != null || cast.Iterator != null)
                {
                    return false;
                }
            }

            return Iterator == null || Iterator.Equals(cast.Iterator);
        }

        public override int GetHashCode()
        {
            CollectionEqualityComparer<Pso> cec = new CollectionEqualityComparer<Pso>();
            // Uses the same comparer and the same fields as Equals, with a null iterator
            // contributing 0.
            return unchecked(base.GetHashCode() ^
                (Psos == null ? 0 : cec.GetHashCode(Psos)) ^
                (Iterator == null ? 0 : Iterator.GetHashCode()) ^
                2000054649);
        }
    }
}
