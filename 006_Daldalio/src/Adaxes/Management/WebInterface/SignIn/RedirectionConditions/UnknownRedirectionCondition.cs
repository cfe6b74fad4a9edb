/*
 * Placeholder for a redirection condition whose XML element was not recognized. It keeps the raw
 * element so it can be written back and takes its id from that element. It never matches, and it
 * cannot be updated from a DTO.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Management.WebInterface.Common;
using RedirectionConditionDtoBase = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionDtoBase;
using RedirectionConditionType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.RedirectionConditionType;
using UnknownRedirectionConditionDto = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions.UnknownRedirectionConditionDto;


namespace Daldalio.Adaxes.Management.WebInterface.SignIn.RedirectionConditions
{
    /// <summary>
    /// This redirection condition stores an unknown XML structure that can be from a newer version of the application, or totally outdated.
    /// </summary>
    internal class UnknownRedirectionCondition : RedirectionConditionBase
    {
        #region Constructors

        public UnknownRedirectionCondition(XmlElement xmlElement)
        {
            this.xmlElement = xmlElement;
        }

        #endregion

        #region Properties

        private readonly XmlElement xmlElement;

        public XmlElement XmlElement => xmlElement;

        #endregion

        #region Methods

        public static UnknownRedirectionCondition Create(XmlElement xmlElement)
        {
            // A missing or unparseable id attribute yields Guid.Empty. Because that value is
            // assigned explicitly, IdInternal will not generate a new GUID for this instance.
            if (!Guid.TryParse(xmlElement.GetAttribute(IdAttrName), out Guid id))
            {
                id = Guid.Empty;
            }

            return new UnknownRedirectionCondition(xmlElement) { IdInternal = id };
        }

        #endregion

        #region Overrides

        public override RedirectionConditionType ConditionType => RedirectionConditionType.Unknown;

        internal override RedirectionConditionDtoBase ToDto()
        {
            // Only the id is exposed, so clients see the condition without any of its settings.
            return new UnknownRedirectionConditionDto
            {
                // UnknownRedirectionCondition stores only ID, so dont try to read rest of the info from the xml element.
                Id = Id
            };
        }

        internal override void FromDto(RedirectionConditionDtoBase dto)
        {
            // Applying any DTO throws, so edits must never be routed to this type.
            throw new NotSupportedException();
        }

        internal override bool IsConditionMet(AccessToken accessToken)
        {
            // Never satisfied, because the stored element's content is not interpreted.
            return false;
        }

        #endregion
    }
}
