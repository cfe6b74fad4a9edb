using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Updates
{
    /// <summary>
    /// Update class.
    /// </summary>
    [XmlRoot(
        Namespace = "urn:oasis:names:tc:SPML:2:0:updates",
        ElementName = Update.ElementName)]
    public class Update
        : Extensible
    {
        #region Public constants
        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "update";

        #endregion

        #region Internal constants

        /// <summary>
        /// Needs to match the name written when serializing, or a timestamp will not survive a
        /// round trip.
        /// </summary>
        private const string timestampAttribute = "timestamp";
        #endregion

        #region Internal members

        private PsoIdentifier psoId;
        /// <summary>
        /// DateTime.MinValue is the "no timestamp" marker; the attribute is left out for it.
        /// </summary>
        private DateTime dateTime;
        private UpdateKind updateKind;
        private string wasUpdatedByCapability;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Update"/> class.
        /// </summary>
        public Update()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Update"/> class.
        /// </summary>
        /// <param name="psoId">Provisioning service object identifier related to the update event.</param>
        /// <param name="dateTime">Date when the update event occurred.</param>
        /// <param name="updateKind">Type of the update event occurred.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when psoId value is null.</exception>
        public Update(
            PsoIdentifier psoId,
            DateTime dateTime,
            UpdateKind updateKind)
            : this(psoId, dateTime, updateKind, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Update"/> class.
        /// </summary>
        /// <param name="psoId">Provisioning service object identifier related to the update event.</param>
        /// <param name="dateTime">Date when the update event occurred.</param>
        /// <param name="updateKind">Type of the update event occurred.</param>
        /// <param name="wasUpdatedByCapability">The capability that caused the update.
        /// The value of this attribute is the namespace-qualified name of the capability.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when psoId value is null.</exception>
        public Update(
            PsoIdentifier psoId,
            DateTime dateTime,
            UpdateKind updateKind,
            string wasUpdatedByCapability)
        {
            // Only the parameterless constructor, used by XmlSerializer, can leave psoId null.
            if (psoId == null)
            {
                throw new ArgumentNullException("psoId");
            }

            this.psoId = psoId;
            this.dateTime = dateTime;
            this.updateKind = updateKind;
            this.wasUpdatedByCapability = wasUpdatedByCapability;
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

            var target = obj as Update;

            if (target == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // DateTime == compares ticks only, so equal times in different Kinds (local and UTC)
            // count as different.
            return
                object.Equals(PsoId, target.PsoId)
                && DateTime == target.DateTime
                && UpdateKind == target.UpdateKind
                && StringComparer.Ordinal.Equals(WasUpdatedByCapability, target.WasUpdatedByCapability);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // XOR of fields keeps this consistent with Equals, since each field that Equals
            // compares is hashed.
            return base.GetHashCode()
                ^ (PsoId == null ? 0 : PsoId.GetHashCode())
                ^ DateTime.GetHashCode()
                ^ UpdateKind.GetHashCode()
                ^ (WasUpdatedByCapability == null ? 0 : StringComparer.Ordinal.GetHashCode(WasUpdatedByCapability))
                ^ -1344420187;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets provisioning service object identifier related to the update event.
        /// </summary>
        /// <value>Provisioning service object identifier related to the update event.</value>
        /// <exception cref="ArgumentNullException">Exception is thrown when value being set is null.</exception>
        [XmlElement(ElementName = "psoID", Namespace = "urn:oasis:names:tc:SPML:2:0")]
        public PsoIdentifier PsoId
        {
            get { return psoId; }
            set
            {
                // Null is refused even during deserialization, so a missing psoID element leaves
                // the field null but never sets it to null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                psoId = value;
            }
        }

        /// <summary>
        /// Gets or sets date when the update event occurred.
        /// </summary>
        /// <value>Date when the update event occurred.</value>
        [XmlIgnore]
        public DateTime DateTime
        {
            // Ignored by XmlSerializer; it is written and read as the timestamp attribute by the
            // overrides below.
            get { return dateTime; }
            set { dateTime = value; }
        }

        /// <summary>
        /// Gets or sets type of the update event occurred.
        /// </summary>
        /// <value>Type of the update event occurred.</value>
        [XmlAttribute(AttributeName = "updateKind")]
        public UpdateKind UpdateKind
        {
            get { return updateKind; }
            set { updateKind = value; }
        }

        /// <summary>
        /// Gets or sets the capability that caused the update.
        /// The value of this attribute is the namespace-qualified name of the capability.
        /// </summary>
        /// <value>The capability that caused the update.
        /// The value of this attribute is the namespace-qualified name of the capability.</value>
        [XmlAttribute(AttributeName = "wasUpdatedByCapability")]
        public string WasUpdatedByCapability
        {
            get { return wasUpdatedByCapability; }
            set { wasUpdatedByCapability = value; }
        }
        #endregion

        #region Extensible Members

        /// <exception cref="ArgumentNullException"> is thrown when extraAttributes is null</exception>
        /// <exception cref="ArgumentNullException"> is thrown when xmlDocument is null</exception>
        protected override void AddExtraAttributesForSerializing(
            IList<XmlAttribute> extraAttributes,
            XmlDocument xmlDocument)
        {
            if (extraAttributes == null)
            {
                throw new ArgumentNullException("extraAttributes");
            }

            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            // The base attributes are added first so the timestamp comes after them.
            base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);

            // MinValue, the default of an unset field, means no timestamp; a real event at
            // MinValue cannot be written.
            if (!System.DateTime.Equals(dateTime, System.DateTime.MinValue))
            {
                var timestamp = xmlDocument.CreateAttribute(timestampAttribute);
                // Converted to UTC with whole seconds only, e.g. 10:15:30.750 local at UTC+2
                // becomes "…T08:15:30Z", so sub-second precision is lost and a round trip may not
                // compare equal.
                timestamp.Value = dateTime.ToUniversalTime().ToString(
                    "yyyy-MM-ddTHH:mm:ssZ",
                    CultureInfo.InvariantCulture);

                extraAttributes.Add(timestamp);
            }
        }

        /// <exception cref="ArgumentNullException"> is thrown when xmlAttribute is null</exception>
        protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null)
            {
                throw new ArgumentNullException("xmlAttribute");
            }

            // Names match ordinally and without a namespace prefix; other attributes go to the
            // base.
            if (StringComparer.Ordinal.Equals(xmlAttribute.Name, timestampAttribute))
            {
                // Convert.ToDateTime turns the trailing "Z" into local time, so the value read
                // back is local, not UTC.
                dateTime = Convert.ToDateTime(xmlAttribute.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                base.DeserializeExtraAttribute(xmlAttribute);
            }
        }
        #endregion
    }
}
