/*
 * Identifies a result iterator by a string ID written as the ID attribute, on top of the
 * extensible content from Extensible; requests and responses embed it to continue or close a
 * search.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    [Serializable()]
    public class ResultsIterator : Extensible
    {
        private string id;

        public ResultsIterator()
        {
        }
        /// <summary>
        /// No check is made, so the ID may be null or empty.
        /// </summary>
        public ResultsIterator(string id)
        {
            this.id = id;
        }

        [XmlAttribute("ID")]
        public string Id
        {
            get { return this.id; }
            set { id = value; }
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

            ResultsIterator cast = obj as ResultsIterator;
            if (cast == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // IDs compare ordinally and two null IDs are equal; GetHashCode uses the same ordinal
            // comparer, with a null ID contributing 0, so equal iterators hash alike.
            return System.StringComparer.Ordinal.Equals(Id, cast.Id);
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^
                (Id == null ? 0 : System.StringComparer.Ordinal.GetHashCode(Id)) ^
                -1721029668);
        }
    }
}
