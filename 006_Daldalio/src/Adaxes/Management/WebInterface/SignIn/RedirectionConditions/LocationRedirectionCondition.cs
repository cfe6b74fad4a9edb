/*
 * Sign-in redirection condition that matches when the signed-in user's object is, or is not,
 * located under a configured container. The container is held as an object reference. It is
 * written to XML as a serialized string through ContainerInternal and queued for resolution after
 * deserialization. IsConditionMet reads the user's adm-AncestorsGuid values and compares them byte
 * by byte with the container's GUID. Depending on OneLevel, it checks either the first entry only
 * or every entry. Each case with no user, no container GUID, no ancestors or no match returns true
 * only for the 'is not' operator.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.BusinessRules;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
    /// <summary>
    /// A condition that checks location of a user.
    /// </summary>
    public class LocationRedirectionCondition : RedirectionConditionBase
    {
        #region Properties

        private ADM_ISOPERATOR_ENUM isOperator;
        private AdmObjectReference container;
        /// <summary>
        /// Defines whether a user should be located in a specified container or not.
        /// </summary>
        [XmlIgnore]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get => isOperator;
            set => isOperator = value;
        }

        [XmlIgnore]
        public IAdmObjectReference Container
        {
            get => container;
            set
            {
                if (value == null)
                {
                    container = null;
                }
                else
                {
                    // Converts any IAdmObjectReference into the concrete AdmObjectReference that
                    // serialization and GUID extraction rely on.
                    container = AdmObjectReference.ToAdmObjectReference(value);
                }
            }
        }

        private bool oneLevel;
        /// <summary>
        /// Flag that sets direct (true) or indirect (false) membership check.
        /// </summary>
        [XmlAttribute("oneLevel")]
        public bool OneLevel
        {
            get => oneLevel;
            set { oneLevel = value; }
        }

        #endregion

        #region Serialization

        [XmlAttribute("isOperator")]
        public int IsOperatorInternal
        {
            // Stored as an integer XML attribute and cast back to the enum without validation.
            get => (int)IsOperator;
            set => IsOperator = (ADM_ISOPERATOR_ENUM)value;
        }

        /// <summary>
        /// Serializable string representation of the <see cref="Container"/>.
        /// </summary>
        [XmlElement("container", Namespace = "http://daldalio.com/adaxes")]
        public string ContainerInternal
        {
            // A missing container is written as an empty string, which the setter reads back as
            // null, so "no container" survives a round trip.
            get => container?.Serialize() ?? string.Empty;

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    container = null;
                }
                else
                {
                    container = new AdmObjectReference(value);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the container GUID in Guid.ToByteArray byte order, or null when no container is
        /// set or the reference yields no GUID; a match occurs only if the ancestor values use that
        /// same byte layout.
        /// </summary>
        private byte[] GetContainerGuid()
        {
            if (container == null)
            {
                return null;
            }

            var guid = AdmObjectReference.ExtractObjectGuid(container);
            return guid?.ToByteArray();
        }

        #endregion

        #region Overrides

        public override RedirectionConditionType ConditionType => RedirectionConditionType.Location;

        internal override RedirectionConditionDtoBase ToDto()
        {
            return new LocationRedirectionConditionDto
            {
                Id = Id,
                Operator = IsOperator,
                Container = Container?.ToDto(),
                OneLevel = OneLevel
            };
        }

        internal override void FromDto(RedirectionConditionDtoBase dto)
        {
            var location = (LocationRedirectionConditionDto)dto;
            IsOperator = location.Operator;
            // Always builds a new reference from the DTO's container data and assigns it through
            // the Container setter.
            var container = new AdmObjectReference();
            container.FromDto(location.Container);
            Container = container;
            OneLevel = location.OneLevel;
        }

        internal override bool IsConditionMet(AccessToken accessToken)
        {
            if (accessToken == null)
            {
                throw new ArgumentNullException(nameof(accessToken));
            }

            var user = accessToken.GetUser();
            if (user == null)
            {
                // Without a user nothing can be located, so the condition holds only for the 'is
                // not' operator.
                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            var containerGuid = GetContainerGuid();
            if (containerGuid == null)
            {
                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            // Each value is cast to a byte array below, so the attribute values are expected to be
            // raw GUID bytes.
            object[] ancestors = user.GetAttributeValues<object>("adm-AncestorsGuid", false);
            if (ancestors == null ||
                ancestors.Length == 0)
            {
                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            // With OneLevel set, only the first ancestor entry is compared. For ancestors [A, B]
            // and container B, a match is found only when OneLevel is false.
            if (oneLevel)
            {
                // Direct membership check
                byte[] ancestorGuid = (byte[])ancestors[0];
                if (ByteArrayComparer.Default.Equals(ancestorGuid, containerGuid))
                {
                    return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
                }

                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            // Indirect membership check
            foreach (byte[] ancestorGuid in ancestors)
            {
                // The first match ends the loop: operator 'is' then returns true and 'is not'
                // returns false.
                if (ByteArrayComparer.Default.Equals(ancestorGuid, containerGuid))
                {
                    return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
                }
            }

            return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        /// <summary>
        /// After loading from XML, registers the container reference so the context can resolve it;
        /// a null container is skipped.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            base.AfterDeserialization(context);
            if (container != null)
            {
                context.AddAdmObjectReferencesToResolve(container);
            }
        }

        #endregion
    }
}
