/*
 * Abstract base for sign-in redirection conditions. Each subclass reports its type, converts to
 * and from its DTO, and decides whether a given access token satisfies it. The base also owns the
 * condition's identifier, which is serialized as the "id" attribute.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Management.WebInterface.Common;
using RedirectionConditionDtoBase = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionDtoBase;
using RedirectionConditionType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
    /// <summary>
    /// Base abstract class for redirection condition configurations.
    /// </summary>
    public abstract class RedirectionConditionBase : ConfigurationSettingsContainer
    {
        #region Constants

        /// <summary>
        /// Attribute name for Id.
        /// </summary>
        internal const string IdAttrName = "id";

        #endregion

        #region Properties

        /// <summary>
        /// Condition type discriminator.
        /// </summary>
        public abstract RedirectionConditionType ConditionType { get; }

        private Guid? id;
        /// <summary>
        /// Formats the identifier in the hyphenated "D" form with invariant culture; reading it can
        /// trigger generation of the GUID.
        /// </summary>
        public string Id => IdInternal.ToString("D", System.Globalization.CultureInfo.InvariantCulture);

        [XmlAttribute(IdAttrName)]
        public Guid IdInternal
        {
            // Generates and stores a new GUID on first read when none was assigned, so later
            // reads, Id and serialization all return the same value. An assigned Guid.Empty counts
            // as set and is kept.
            get
            {
                Guid? value = id;
                if (!value.HasValue)
                {
                    value = Guid.NewGuid();
                    id = value.Value;
                }

                return value.Value;
            }
            set => id = value;
        }

        #endregion

        #region Methods

        internal abstract RedirectionConditionDtoBase ToDto();

        internal abstract void FromDto(RedirectionConditionDtoBase dto);

        internal abstract bool IsConditionMet(AccessToken accessToken);

        #endregion
    }
}
