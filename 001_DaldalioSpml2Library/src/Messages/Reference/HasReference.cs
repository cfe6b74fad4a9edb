/*
 * Represents a query clause that matches objects holding a reference of a given type to a target
 * PSO, serialized as hasReference in the SPML 2.0 reference namespace. The constructors fill the
 * three properties through their setters. Equals and GetHashCode combine the base QueryClause
 * state with the target identifier, the optional reference data and the reference type.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Reference
{
    [XmlRootAttribute(ElementName = HasReference.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:reference")]
    public class HasReference : QueryClause
    {
        public const string ElementName = "hasReference";

        private PsoIdentifier psoId;

        private Extensible data;

        private string typeOfReference;

        public HasReference()
        {
        }

        /// <summary>
        /// Delegates to the three-argument constructor with no reference data; no value is checked,
        /// so typeOfReference and psoId may be null.
        /// </summary>
        public HasReference(string typeOfReference, PsoIdentifier psoId)
            : this(typeOfReference, psoId, null)
        {
        }

        public HasReference(string typeOfReference, PsoIdentifier psoId, Extensible data)
        {
            TypeOfReference = typeOfReference;
            PsoId = psoId;
            Data = data;
        }

        /// <summary>
        /// The target and the reference data are written in the base SPML 2.0 namespace, while the
        /// root element sits in the reference namespace.
        /// </summary>
        [XmlElement(ElementName = "toPsoID", Namespace = "urn:oasis:names:tc:SPML:2:0")]
        public PsoIdentifier PsoId
        {
            get { return psoId; }
            set { psoId = value; }
        }

        [XmlElement(ElementName = "referenceData", Namespace = "urn:oasis:names:tc:SPML:2:0")]
        public Extensible Data
        {
            get { return data; }
            set { data = value; }
        }

        [XmlAttribute("typeOfReference")]
        public string TypeOfReference
        {
            get { return typeOfReference; }
            set { typeOfReference = value; }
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
            HasReference cast = obj as HasReference;
            if (cast == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }
            // Each field is compared with object.Equals, so two null values count as equal; the
            // reference type is compared ordinally, so a difference in case makes two clauses
            // unequal.
            return object.Equals(PsoId, cast.PsoId) &&
                object.Equals(Data, cast.Data) &&
                System.StringComparer.Ordinal.Equals(TypeOfReference, cast.TypeOfReference);
        }

        public override int GetHashCode()
        {
            // Null fields contribute 0, and the type string is hashed with the ordinal comparer so
            // that it agrees with the ordinal comparison in Equals.
            return unchecked(base.GetHashCode() ^
                (PsoId == null ? 0 : PsoId.GetHashCode()) ^
                (Data == null ? 0 : Data.GetHashCode()) ^
                (TypeOfReference == null ? 0 : System.StringComparer.Ordinal.GetHashCode(TypeOfReference)) ^
                -1306079482);
        }
    }
}
