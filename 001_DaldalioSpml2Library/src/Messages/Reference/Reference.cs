/*
 * Describes a reference from one PSO to another as an extensible element named reference in the
 * SPML 2.0 reference namespace. It holds a reference type, the target identifier and optional
 * reference data. Both the full constructor and the TypeOfReference setter pass the type through
 * ExceptionHelper.ThrowIfNullOrEmpty, and Equals and GetHashCode fold the three values into the
 * base Extensible state.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Reference
{
    [XmlRootAttribute(ElementName = Reference.ElementName, Namespace = "urn:oasis:names:tc:SPML:2:0:reference")]
    public class Reference : Extensible
    {
        public const string ElementName = "reference";

        private PsoIdentifier psoId;

        private Extensible data;

        private string typeOfReference;

        /// <summary>
        /// Leaves every field null and skips the type check, so TypeOfReference reads null until it
        /// is assigned.
        /// </summary>
        public Reference()
        {
        }

        public Reference(string typeOfReference, PsoIdentifier psoId)
            : this(typeOfReference, psoId, null)
        {
        }

        public Reference(string typeOfReference, PsoIdentifier psoId, Extensible data)
        {
            // The check runs before any field is set, so a rejected call never yields an instance.
            ExceptionHelper.ThrowIfNullOrEmpty(typeOfReference, "typeOfReference");

            TypeOfReference = typeOfReference;
            PsoId = psoId;
            Data = data;
        }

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
            set
            {
                // Values assigned by callers, and by XmlSerializer when it reads the
                // typeOfReference attribute, go through the same check as the constructor.
                ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

                typeOfReference = value;
            }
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
            Reference cast = obj as Reference;
            if (cast == null)
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }
            // Null targets and null data compare equal through object.Equals, and the type is
            // compared ordinally.
            return object.Equals(PsoId, cast.PsoId) &&
                object.Equals(Data, cast.Data) &&
                System.StringComparer.Ordinal.Equals(TypeOfReference, cast.TypeOfReference);
        }

        public override int GetHashCode()
        {
            // A null target or null data contributes 0; the type string uses its default hash,
            // which is consistent with ordinal equality.
            return unchecked(base.GetHashCode() ^
                (PsoId == null ? 0 : PsoId.GetHashCode()) ^
                (Data == null ? 0 : Data.GetHashCode()) ^
                (TypeOfReference == null ? 0 : TypeOfReference.GetHashCode()) ^
                -303246108);
        }
    }
}
