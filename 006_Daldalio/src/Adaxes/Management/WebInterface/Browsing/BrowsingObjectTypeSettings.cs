/*
 * Describes how one object type appears when browsing: its type name, filter criteria, whether it
 * is a container and an icon index, mapped to XML attributes, a criteria element and
 * BrowsingObjectTypeSettingsDto. BrowsingFilterSettings keeps an array of these and calls ToDto
 * and FromDto on each entry.
 */
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;

namespace Daldalio.Adaxes.Management.WebInterface.Browsing;

public class BrowsingObjectTypeSettings
{
    private string objectType;
    private CriteriaItemSettings criteria;
    private bool isContainer;
    private int iconIndex;

    public BrowsingObjectTypeSettings()
    {
    }

    public BrowsingObjectTypeSettings(string objectType, bool isContainer, int iconIndex)
    {
        this.objectType = objectType;
        this.isContainer = isContainer;
        this.iconIndex = iconIndex;
    }

    [XmlAttribute("objectType")]
    public string ObjectType
    {
        get { return this.objectType; }
        set { this.objectType = value; }
    }

    [XmlElement("criteria", Namespace = AdaxesXml.NamespaceUri)]
    public CriteriaItemSettings Criteria
    {
        // Empty criteria are created on first read, so ToDto always emits a criteria DTO and
        // FromDto can update it in place.
        get { return this.criteria ?? (this.criteria = new CriteriaItemSettings()); }
        set { this.criteria = value; }
    }

    [XmlAttribute("isContainer")]
    public bool IsContainer
    {
        get { return this.isContainer; }
        set { this.isContainer = value; }
    }

    [XmlAttribute("iconIndex")]
    public int IconIndex
    {
        get { return this.iconIndex; }
        set { this.iconIndex = value; }
    }

    #region Methods

    public BrowsingObjectTypeSettingsDto ToDto()
    {
        var dto = new BrowsingObjectTypeSettingsDto
        {
            ObjectType = this.ObjectType,
            Criteria = this.Criteria?.ToDto(),
            IsContainer = this.IsContainer,
            IconIndex = this.IconIndex,
        };

        return dto;
    }

    public void FromDto(BrowsingObjectTypeSettingsDto dto)
    {
        this.ObjectType = dto.ObjectType;
        this.IsContainer = dto.IsContainer;
        this.IconIndex = dto.IconIndex;

        // The three scalar values are always overwritten, but criteria are merged only when the
        // DTO carries them; a null dto.Criteria keeps the stored criteria.
        if (dto.Criteria != null)
        {
            this.Criteria.FromDto(dto.Criteria);
        }
    }

    #endregion
}
