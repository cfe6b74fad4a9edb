using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Suspend
{
    /// <summary>
    /// ActiveResponse class.
    /// </summary>
    [Serializable]
    [XmlRoot(
        ElementName = ActiveResponse.ElementName,
        Namespace = "urn:oasis:names:tc:SPML:2:0:suspend")]
    public class ActiveResponse
        : Response
    {
        #region Public constants
        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string ElementName = "activeResponse";

        #endregion

        #region Internal constants

        private const string activeAttribute = "active";
        #endregion

        #region Internal members
        /// <summary>
        /// Null means no state is reported and the active attribute is left out.
        /// </summary>
        private Nullable<bool> isActive;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveResponse"/> class.
        /// </summary>
        public ActiveResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveResponse"/> class.
        /// </summary>
        public ActiveResponse(
            Nullable<bool> isActive)
            : this(isActive, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveResponse"/> class.
        /// </summary>
        /// <param name="isActive">
        /// If object state is available and the provider supports the suspend capability and its isActive state,
        /// the value indicates the current isActive state of the object; 
        /// otherwise the value has no meaning and must be ignored.
        /// </param>
        /// <param name="requestId">Unique identifier of the request.</param>
        public ActiveResponse(
            Nullable<bool> isActive,
            string requestId)
            :
            base(StatusCode.Success, requestId)
        {
            // The state is stored only for a success response; the error constructor leaves it
            // null.
            this.isActive = isActive;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveResponse"/> class.
        /// </summary>
        /// <param name="errorCode">Error code value for the request.</param>
        /// <param name="errorMessage">Detailed error message.</param>
        /// <param name="requestId">Unique identifier of the request.</param>
        public ActiveResponse(
            ErrorCode errorCode,
            string errorMessage,
            string requestId)
            : base(errorCode, errorMessage, requestId)
        {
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

            var target = obj as ActiveResponse;

            if (target == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            var thisValue = this.IsActive;
            var targetValue = target.IsActive;

            // Nullable == gives true for two nulls and false when only one is null.
            return thisValue == targetValue;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code for the current object.</returns>
        /// <seealso cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // A null IsActive hashes as 0, as Nullable.GetHashCode gives for no value.
            return base.GetHashCode()
                   ^ IsActive.GetHashCode()
                   ^ -467898141;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets
        /// If object state is available and the provider supports the suspend capability and its isActive state,
        /// the value indicates the current isActive state of the object; 
        /// otherwise the value has no meaning and must be ignored.
        /// </summary>
        /// <value>
        /// If object state is available and the provider supports the suspend capability and its isActive state,
        /// the value indicates the current isActive state of the object; 
        /// otherwise the value has no meaning and must be ignored. 
        /// </value>
        [XmlIgnore]
        public Nullable<bool> IsActive
        {
            // Ignored by XmlSerializer because a nullable bool cannot be an attribute; handled by
            // the overrides below.
            get { return isActive; }
            set { isActive = value; }
        }
        #endregion

        #region Response Members

        /// <exception cref="ArgumentNullException"> is thrown when xmlAttribute is null</exception>
        protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
        {
            if (xmlAttribute == null)
            {
                throw new ArgumentNullException("xmlAttribute");
            }

            if (StringComparer.Ordinal.Equals(xmlAttribute.Name, activeAttribute))
            {
                // Convert.ToBoolean accepts "True" or "False" in any case; the XML form "1"
                // or "0" is handled separately.
                string activeValue = xmlAttribute.Value.Trim();
                isActive = activeValue == "1" || activeValue == "0"
                    ? activeValue == "1"
                    : Convert.ToBoolean(activeValue, CultureInfo.InvariantCulture);
            }
            else
            {
                base.DeserializeExtraAttribute(xmlAttribute);
            }
        }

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

            // Base attributes come first so their order matches the other message types.
            base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);
            if (isActive != null)
            {
                XmlAttribute activeAtr = xmlDocument.CreateAttribute(activeAttribute);
                // XmlConvert.ToString gives "true" or "false", which the reader above accepts back.
                activeAtr.Value
                    = XmlConvert.ToString(isActive.Value);
                extraAttributes.Add(activeAtr);
            }
        }
        #endregion
    }
}
