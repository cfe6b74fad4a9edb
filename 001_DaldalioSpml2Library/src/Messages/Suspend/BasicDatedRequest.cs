using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    /// <summary>
    /// BasicDatedRequest class.
    /// </summary>
    public abstract class BasicDatedRequest
        : RequestWithPsoId
    {
        #region Internal constants

        /// <summary>
        /// Needs to match the name used when reading back, or the date will not survive a round
        /// trip.
        /// </summary>
        private const string effectiveDateAttribute = "effectiveDate";
        #endregion

        #region Internal members

        /// <summary>
        /// Null means the action is immediate, and the attribute is left out of the XML.
        /// </summary>
        private Nullable<DateTime> effectiveDate;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicDatedRequest"/> class.
        /// </summary>
        protected BasicDatedRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicDatedRequest"/> class.
        /// </summary>
        /// <param name="psoId">An identifier for an existing object on the target SPML provider.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when psoId value is null.</exception>
        protected BasicDatedRequest(
            PsoIdentifier psoId)
            : base(psoId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicDatedRequest"/> class.
        /// </summary>
        /// <param name="psoId">An identifier for an existing object on the target SPML provider.</param>
        /// <param name="effectiveDate">An optional date on which the corresponding action is scheduled. If not specified, the default is immediate.</param>
        protected BasicDatedRequest(
            PsoIdentifier psoId,
            DateTime? effectiveDate)
            : this(psoId, effectiveDate, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicDatedRequest"/> class.
        /// </summary>
        /// <param name="psoId">An identifier for an existing object on the target SPML provider.</param>
        /// <param name="effectiveDate">An optional date on which the corresponding action is scheduled. If not specified, the default is immediate.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        /// <param name="executionMode">Execution mode for the current request.</param>
        /// <exception cref="ArgumentNullException">Exception is thrown when psoId value is null.</exception>
        protected BasicDatedRequest(
            PsoIdentifier psoId,
            DateTime? effectiveDate,
            string requestId,
            ExecutionMode executionMode)
            : base(psoId, requestId, executionMode)
        {
            // The psoId is checked by the base constructor; the date may be null.
            this.effectiveDate = effectiveDate;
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

            var target = obj as BasicDatedRequest;

            if (target == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            var thisValue = this.EffectiveDate;
            var targetValue = target.EffectiveDate;
            // Exactly one date is null, so the two requests differ.
            if (thisValue == null ^ targetValue == null)
            {
                return false;
            }

            // Both dates are null here, so they are equal.
            if (thisValue == null)
            {
                return true;
            }

            // Compares ticks only, so the same instant in local and UTC Kinds counts as different.
            return thisValue == targetValue;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // A null date hashes as 0, keeping equal requests with no date hashing alike.
            return base.GetHashCode()
                   ^ EffectiveDate.GetHashCode()
                   ^ 1396525609;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Optional date on which the corresponding action is scheduled. If not specified, the default is immediate.
        /// </summary>
        /// <value>Optional date on which the corresponding action is scheduled. If not specified, the default is immediate.</value>
        [XmlIgnore]
        public Nullable<DateTime> EffectiveDate
        {
            // Ignored by XmlSerializer; written and read as the effectiveDate attribute below.
            get { return effectiveDate; }
            set { effectiveDate = value; }
        }
        #endregion

        #region RequestWithPsoId Members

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

            base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);
            if (effectiveDate != null)
            {
                XmlAttribute effectiveDateAtr = xmlDocument.CreateAttribute(effectiveDateAttribute);
                // Written as whole-second UTC, e.g. 09:00:00.5 local at UTC+3 becomes
                // "T06:00:00Z"; the fraction is dropped.
                effectiveDateAtr.Value = effectiveDate.Value.ToUniversalTime().ToString(
                    "yyyy-MM-ddTHH:mm:ssZ",
                    CultureInfo.InvariantCulture);
                extraAttributes.Add(effectiveDateAtr);
            }
        }

        /// <exception cref="ArgumentNullException"> is thrown when xmlAttribute is null</exception>
        protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null)
            {
                throw new ArgumentNullException("xmlAttribute");
            }

            // Matched ordinally by name; other attributes go to the base.
            if (StringComparer.Ordinal.Equals(xmlAttribute.Name, effectiveDateAttribute))
            {
                // The trailing "Z" is read as UTC and turned into local time, so Kind differs from
                // the original after a round trip.
                effectiveDate = Convert.ToDateTime(xmlAttribute.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                base.DeserializeExtraAttribute(xmlAttribute);
            }
        }
        #endregion
    }
}
