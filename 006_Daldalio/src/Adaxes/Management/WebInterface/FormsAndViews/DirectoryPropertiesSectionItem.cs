/*
 * Describes one named item of a directory properties section, written to XML as a "name" attribute
 * plus an optional "parameters" element whose content depends on the item's type. The typed
 * parameters object is kept wrapped in a holder. The public Parameters property unwraps it and is
 * hidden from XML, while ParametersInternal exposes the holder itself so the serializer reads and
 * writes that instead. CreateParameters maps a PropertiesSectionItemType to a fresh parameters
 * subclass. ToDto copies the name and converted parameters into a transfer object, and
 * AddChildContainers reports the parameters as a child container after whatever the base class
 * adds.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
    public class DirectoryPropertiesSectionItem: ConfigurationSettingsContainer
    {
        #region Constructors

        /// <summary>
        /// Leaves both name and parametersHolder null; XmlSerializer needs a public parameterless
        /// constructor to create the item before filling it from XML.
        /// </summary>
        public DirectoryPropertiesSectionItem()
            :base()
        {
            
        }

        /// <summary>
        /// Creates an item with a name only, so Parameters returns null until it is assigned.
        /// </summary>
        public DirectoryPropertiesSectionItem(string name)
            : this(name, null)
        {
            
        }

        public DirectoryPropertiesSectionItem(string name, DirectoryPropertiesSectionItemParams parameters):
            base()
        {
            this.name = name;
            // A null argument leaves the holder null rather than wrapping null, so Parameters,
            // ToDto and AddChildContainers all treat the item as having no parameters.
            if (parameters != null)
            {
                parametersHolder = new DirectoryPropertiesSectionItemParamsHolder(parameters);
            }
        }

        #endregion

        #region Properties

        [XmlAttribute("name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlIgnore]
        public DirectoryPropertiesSectionItemParams Parameters
        {
            get
            {
                // A null holder stands for "no parameters"; otherwise the wrapped instance is
                // returned.
                return (parametersHolder != null) ? parametersHolder.Instance : null;
            }
            set
            {
                // Assigning null clears the holder; any other value is wrapped in a new holder
                // that replaces the previous one.
                if (value == null)
                {
                    parametersHolder = null;
                    return;
                }

                parametersHolder = new DirectoryPropertiesSectionItemParamsHolder(value);
            }
        }

        [XmlElement("parameters", Namespace = "http://daldalio.com/adaxes")]
        public DirectoryPropertiesSectionItemParamsHolder ParametersInternal
        {
            get { return parametersHolder; }
            set { parametersHolder = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new, default-valued parameters object for the given type, for example Password
        /// yields DirectoryPropertiesSectionItemPasswordParams; a value with no case here,
        /// including an undefined enum value, throws ArgumentOutOfRangeException.
        /// </summary>
        public static DirectoryPropertiesSectionItemParams CreateParameters(PropertiesSectionItemType typeArg)
        {

            switch(typeArg)
            {
                case PropertiesSectionItemType.AccountOptions:
                    return new DirectoryPropertiesSectionItemAccountOptionsParams();

                case PropertiesSectionItemType.Boolean:
                    return new DirectoryPropertiesSectionItemBoolParams();

                case PropertiesSectionItemType.DirectoryObject:
                    return new DirectoryPropertiesSectionItemDNParams();

                case PropertiesSectionItemType.PrimarySecondary:
                    return new DirectoryPropertiesSectionItemPrimarySecondaryParams();

                case PropertiesSectionItemType.ManagedBy:
                    return new DirectoryPropertiesSectionItemManagedByParams();

                case PropertiesSectionItemType.Multiline:
                    return new DirectoryPropertiesSectionItemMultilineParams();

                case PropertiesSectionItemType.Password:
                    return new DirectoryPropertiesSectionItemPasswordParams();

                case PropertiesSectionItemType.Binary:
                    return new DirectoryPropertiesSectionItemBinaryParams();

                case PropertiesSectionItemType.PhoneNumber:
                    return new DirectoryPropertiesSectionItemPhoneParams();

                case PropertiesSectionItemType.DateTime:
                    return new DirectoryPropertiesSectionItemDateTimeParams();

                default:
                    throw new ArgumentOutOfRangeException("typeArg");
            }
        }

        public DirectoryPropertiesSectionItemDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            return new DirectoryPropertiesSectionItemDto
                       {
                           Name = Name,
                           Parameters = Parameters?.ToDto(options)
                       };
        }

        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }

            // The base children are added first, so the parameters instance always comes after
            // them in the list.
            base.AddChildContainers(children);

            if (parametersHolder != null)
            {
                // The unwrapped parameters object is added, not the holder.
                children.Add(parametersHolder.Instance);
            }
        }

        #endregion

        #region Fields

        private string name;
        private DirectoryPropertiesSectionItemParamsHolder parametersHolder;

        #endregion
    }
}
