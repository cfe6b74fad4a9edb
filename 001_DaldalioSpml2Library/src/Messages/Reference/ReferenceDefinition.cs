namespace Daldalio.Spml2Library.Messages.Reference
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Utils;

    /// <summary>
    /// Represents the referenceDefinition element of the Reference schema.
    /// </summary>
    [XmlRoot(ReferenceDefinition.ElementName, Namespace = SpmlSchema.References)]
    public class ReferenceDefinition : Extensible
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "referenceDefinition";

        private SchemaEntityRef schemaEntity;

        private Collection<SchemaEntityRef> canReferTo;

        private Collection<SchemaEntityRef> data;

        private string typeOfReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceDefinition"/> class.
        /// </summary>
        public ReferenceDefinition() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceDefinition"/> class
        /// with the specified type of reference, schema entity, and list of schema entities.
        /// </summary>
        /// <param name="typeOfReference">The type of reference for the reference definition.</param>
        /// <param name="schemaEntity">A reference to a schema entity for this reference.</param>
        /// <param name="canReferTo">A list of schema entities that this reference may be
        /// used to refer to.</param>
        public ReferenceDefinition(
            string typeOfReference, 
            SchemaEntityRef schemaEntity, 
            IList<SchemaEntityRef> canReferTo)
            : this(typeOfReference, schemaEntity, canReferTo, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceDefinition"/> class
        /// with the specified type of reference, schema entity, list of schema entities
        /// and list of reference data.
        /// </summary>
        /// <param name="typeOfReference">The type of reference for the reference definition.</param>
        /// <param name="schemaEntity">A reference to a schema entity for this reference.</param>
        /// <param name="canReferTo">A list of schema entities that this reference may be
        /// used to refer to.</param>
        /// <param name="data">A list of data elements that are associated with this reference.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="typeOfReference"/>
        /// argument is null or empty.</exception>
        public ReferenceDefinition(
            string typeOfReference, SchemaEntityRef schemaEntity, IList<SchemaEntityRef> canReferTo, IList<SchemaEntityRef> data)
        {
            // A null or empty type of reference is rejected before any field is set, so a failed
            // construction leaves no partly built object.
            ExceptionHelper.ThrowIfNullOrEmpty(typeOfReference, "typeOfReference");
            // Assigning through the property runs the same null-or-empty check again, which keeps
            // the rule in one place for later setters.
            this.TypeOfReference = typeOfReference;
            this.SchemaEntity = schemaEntity;

            // A null list leaves the field null; the getter later turns that into an empty
            // collection, so callers never see null.
            if (canReferTo != null)
            {
                // The items are copied into a new collection, so later changes to the caller's
                // list do not reach this definition.
                this.canReferTo = new Collection<SchemaEntityRef>();
                foreach (SchemaEntityRef eRef in canReferTo)
                {
                    this.canReferTo.Add(eRef);
                }
            }

            // Same as canReferTo: null stays null until first read, and a given list is copied
            // item by item.
            if (data != null)
            {
                this.data = new Collection<SchemaEntityRef>();
                foreach (SchemaEntityRef eRef in data)
                {
                    this.data.Add(eRef);
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal 
        /// to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current
        /// <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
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

            ReferenceDefinition objDef = obj as ReferenceDefinition;

            if (objDef == null)
            {
                return false;
            }

            // The base comparison covers the inherited extensible content; only when that matches
            // are the fields of this class compared.
            if (!base.Equals(obj))
            {
                return false;
            }

            // The collections are compared with the shared comparer rather than by reference, so
            // two definitions built from separate lists can still be equal.
            CollectionEqualityComparer<SchemaEntityRef> comparer = 
                new CollectionEqualityComparer<SchemaEntityRef>();

            // Reading CanReferTo and Data through the getters means a null field compares as an
            // empty collection, so null and empty lists are equal.
            if (!comparer.AreEquivalent(this.CanReferTo, objDef.CanReferTo)
                || !comparer.AreEquivalent(this.Data, objDef.Data))
            {
                return false;
            }

            // The type of reference is compared ordinally, so case and culture differences make
            // two definitions unequal.
            return object.Equals(this.SchemaEntity, objDef.SchemaEntity)
                && StringComparer.Ordinal.Equals(this.TypeOfReference, objDef.TypeOfReference);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses the same comparer as Equals, so equal collections give equal hashes.
            CollectionEqualityComparer<SchemaEntityRef> comparer =
                 new CollectionEqualityComparer<SchemaEntityRef>();

            // Parts are combined with XOR and a fixed constant that differs from class to class,
            // which keeps the hashes of unrelated message types apart.
            return base.GetHashCode()
                   ^ (this.SchemaEntity == null ? 0 : this.SchemaEntity.GetHashCode())
                   ^ comparer.GetHashCode(this.CanReferTo)
                   ^ comparer.GetHashCode(this.Data)
                   ^ (this.TypeOfReference == null ? 0 : StringComparer.Ordinal.GetHashCode(this.TypeOfReference))
                   ^ -1192469801;
        }

        /// <summary>
        /// Gets the reference to the schema entity for this reference.
        /// </summary>
        [XmlElement(ElementName = SpmlSchema.SchemaEntity, Namespace = SpmlSchema.Core)]
        public SchemaEntityRef SchemaEntity
        {
            get
            {
                return this.schemaEntity;
            }

            set
            {
                this.schemaEntity = value;
            }
        }

        /// <summary>
        /// Gets the list of schema entities that this reference may be used to refer to.
        /// </summary>
        [XmlElement(ElementName = SpmlSchema.CanReferTo, Namespace = SpmlSchema.Core)]
        public Collection<SchemaEntityRef> CanReferTo
        {
            get
            {
                // Created lazily so the XML serializer and callers can add items to it without a
                // null check.
                if (this.canReferTo == null)
                {
                    this.canReferTo = new Collection<SchemaEntityRef>();
                }

                return this.canReferTo;
            }

            set
            {
                this.canReferTo = value;
            }
        }

        /// <summary>
        /// Gets the list of data elements that are associated with this reference.
        /// </summary>
        [XmlElement(ElementName = SpmlSchema.ReferenceDataType, Namespace = SpmlSchema.Core)]
        public Collection<SchemaEntityRef> Data
        {
            get
            {
                // Lazily created for the same reason as CanReferTo.
                if (this.data == null)
                {
                    this.data = new Collection<SchemaEntityRef>();
                }

                return this.data;
            }

            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Gets the type of reference describing this reference definition.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">The value to set was null or empty.</exception>
        [XmlAttribute("typeOfReferenceDefinition")]
        public string TypeOfReference
        {
            get
            {
                return this.typeOfReference;
            }

            set
            {
                // Also applies to deserialization, so an empty typeOfReferenceDefinition attribute
                // makes reading fail.
                ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
                this.typeOfReference = value;
            }
        }
    }
}
