/*
 * Sign-in redirection condition that matches when the signed-in user is, or is not, one specific
 * directory user. The target user is held as an object reference. It is serialized as a string
 * through UserInternal and queued for resolution after deserialization. IsConditionMet compares
 * the GUID taken from that reference with the signed-in user's object GUID. If either the user or
 * the GUID is missing, or the two GUIDs differ, only the 'is not' operator yields true.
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
    /// A condition that checks a user.
    /// </summary>
    public class UserRedirectionCondition : RedirectionConditionBase
    {
        #region Properties

        private ADM_ISOPERATOR_ENUM isOperator;
        /// <summary>
        /// Defines whether a user should or shouldn't be a specified user.
        /// </summary>
        [XmlIgnore]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get => isOperator;
            set => isOperator = value;
        }

        private AdmObjectReference user;
        [XmlIgnore]
        public IAdmObjectReference User
        {
            get => user;
            set
            {
                if (value == null)
                {
                    user = null;
                }
                else
                {
                    // Converts any IAdmObjectReference into the concrete AdmObjectReference used
                    // for serialization and GUID extraction.
                    user = AdmObjectReference.ToAdmObjectReference(value);
                }
            }
        }

        #endregion

        #region Serialization

        [XmlAttribute("isOperator")]
        public int IsOperatorInternal
        {
            get => (int)IsOperator;
            // Stored as an integer XML attribute and cast back to the enum without validation.
            set => IsOperator = (ADM_ISOPERATOR_ENUM)value;
        }

        /// <summary>
        /// Serializable string representation of the <see cref="User"/>.
        /// </summary>
        [XmlElement("user", Namespace = "http://daldalio.com/adaxes")]
        public string UserInternal
        {
            // A missing user is written as an empty string, which the setter turns back into null,
            // so "no user" survives a round trip.
            get => user?.Serialize() ?? string.Empty;

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    user = null;
                }
                else
                {
                    user = new AdmObjectReference(value);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when no user is configured or the reference yields no GUID; IsConditionMet
        /// treats both cases as no match.
        /// </summary>
        private Guid? GetUserGuid()
        {
            if (user == null)
            {
                return null;
            }

            return AdmObjectReference.ExtractObjectGuid(user);
        }

        #endregion

        #region Overrides

        public override RedirectionConditionType ConditionType => RedirectionConditionType.SpecificUser;

        internal override RedirectionConditionDtoBase ToDto()
        {
            return new UserRedirectionConditionDto
            {
                Id = Id,
                Operator = IsOperator,
                User = User?.ToDto()
            };
        }

        internal override void FromDto(RedirectionConditionDtoBase dto)
        {
            UserRedirectionConditionDto user = (UserRedirectionConditionDto)dto;
            IsOperator = user.Operator;
            // Always builds a new reference from the DTO data and replaces the current one through
            // the User setter.
            AdmObjectReference userReference = new AdmObjectReference();
            userReference.FromDto(user.User);
            User = userReference;
        }

        internal override bool IsConditionMet(AccessToken accessToken)
        {
            if (accessToken == null)
            {
                throw new ArgumentNullException(nameof(accessToken));
            }

            IAdmObject userForCheck = accessToken.GetUser();
            if (userForCheck == null)
            {
                // Without a signed-in user no identity can match, so only the 'is not' operator
                // holds.
                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            Guid? guid = GetUserGuid();
            if (!guid.HasValue)
            {
                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            // Nullable comparison that is true only when both GUIDs are equal. The same GUID
            // returns true with operator 'is' and false with 'is not'.
            if (guid == userForCheck.ObjectInfo.ObjectGuid)
            {
                return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
            }

            return isOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        /// <summary>
        /// After loading from XML, registers the user reference so the context can resolve it; a
        /// null reference is skipped.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            base.AfterDeserialization(context);
            if (user != null)
            {
                context.AddAdmObjectReferencesToResolve(user);
            }
        }

        #endregion
    }
}
