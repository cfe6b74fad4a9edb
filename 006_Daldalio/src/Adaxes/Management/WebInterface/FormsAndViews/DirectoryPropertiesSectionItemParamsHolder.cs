/*
 * Wraps one section-item parameters object so that XmlSerializer can write it as one of several
 * typed child elements, or as a raw element when its kind is not recognized. When reading, a
 * recognized element goes to SupportedParameters and an unrecognized one goes to UknownElements.
 * Both setters overwrite the same instance field, so the setter that runs last decides the result.
 * When writing, at most one of the two getters returns a value, because each one checks whether
 * instance is the unknown-params wrapper.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews;

#pragma warning disable format

public class DirectoryPropertiesSectionItemParamsHolder
{
    /// <summary>
    /// Shared by both XML properties. It stays null after the parameterless constructor until a
    /// setter assigns it, so Instance can return null.
    /// </summary>
    private DirectoryPropertiesSectionItemParams instance;

    // needed for Serialization (not for user)
    public DirectoryPropertiesSectionItemParamsHolder()
    {
    }

    public DirectoryPropertiesSectionItemParamsHolder(DirectoryPropertiesSectionItemParams instance)
    {
        // Only this constructor rejects null. Code that creates the holder directly always gets a
        // non-null Instance.
        this.instance = instance ?? throw new ArgumentNullException(nameof(instance));
    }

    [XmlIgnore]
    public DirectoryPropertiesSectionItemParams Instance => instance;

    #region XML serialization

    [XmlElement("accountOptionsParameters",
        typeof(DirectoryPropertiesSectionItemAccountOptionsParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("boolParameters",
        typeof(DirectoryPropertiesSectionItemBoolParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("dnParameters",
        typeof(DirectoryPropertiesSectionItemDNParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("primarySecondaryParameters",
        typeof(DirectoryPropertiesSectionItemPrimarySecondaryParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("groupManagedByParameters",
        typeof(DirectoryPropertiesSectionItemManagedByParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("multilineParameters",
        typeof(DirectoryPropertiesSectionItemMultilineParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("unicodePwdParameters",
        typeof(DirectoryPropertiesSectionItemPasswordParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("binaryParameters",
        typeof(DirectoryPropertiesSectionItemBinaryParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("phoneParameters",
        typeof(DirectoryPropertiesSectionItemPhoneParams), Namespace = "http://daldalio.com/adaxes")]
    [XmlElement("dateTimeParameters",
        typeof(DirectoryPropertiesSectionItemDateTimeParams), Namespace = "http://daldalio.com/adaxes")]
    public DirectoryPropertiesSectionItemParams SupportedParameters
    {
        get
        {
            // The unknown wrapper type is not one of the mapped element types above. It is written
            // through UknownElements instead, so returning null here stops it from being emitted a
            // second time as a typed element.
            return instance is DirectoryPropertiesSectionItemUnknownParams
                ? null
                : instance;
        }
        set
        {
            // A null value is ignored, so it cannot wipe out an instance that UknownElements has
            // already set.
            if (value != null)
            {
                instance = value;
            }
        }
    }

    [XmlAnyElement]
    public XmlElement[] UknownElements
    {
        get
        {
            if (instance is DirectoryPropertiesSectionItemUnknownParams unknownParams)
            {
                // Returns the preserved element unchanged, so an unrecognized parameters element
                // is written back exactly as it was read.
                return [unknownParams.XmlElement];
            }
            else
            {
                return null;
            }
        }
        set
        {
            // Only the first unrecognized element is kept. For example, if two unknown elements
            // are read, the second one is dropped, and an empty array leaves instance as it was.
            if (value != null && value.Length > 0)
            {
                instance = new DirectoryPropertiesSectionItemUnknownParams(value[0]);
            }
        }
    }

    #endregion
}
