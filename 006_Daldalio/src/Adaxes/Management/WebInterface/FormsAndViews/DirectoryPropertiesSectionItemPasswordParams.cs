/*
 * Parameters for a password-type section item: two visibility flags stored as XML attributes and
 * mapped one-to-one to and from a password DTO. ToDto copies IsGenerateLinkVisible to
 * GenerateEnabled and IsSpelloutLinkVisible to SpelloutEnabled, and FromDto copies them back in
 * the same pairs.
 */
namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews {
  public class DirectoryPropertiesSectionItemPasswordParams : DirectoryPropertiesSectionItemParams {
    private bool isGenerateLinkVisible;
    private bool isSpelloutLinkVisible;

    [System.Xml.Serialization.XmlAttribute("isGenerateLinkVisible")]
    public bool IsGenerateLinkVisible {
      get { return isGenerateLinkVisible; }
      set { isGenerateLinkVisible = value; }
    }

    [System.Xml.Serialization.XmlAttribute("isSpelloutLinkVisible")]
    public bool IsSpelloutLinkVisible {
      get { return isSpelloutLinkVisible; }
      set { isSpelloutLinkVisible = value; }
    }

    /// <summary>
    /// The type tag that identifies this parameters kind as Password for callers that switch on
    /// ParametersType.
    /// </summary>
    public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType ParametersType => Models.WebApp.WebInterfaceConfiguration.FormsAndViews.PropertiesSectionItemType.Password;

    /// <summary>
    /// The options argument is not used. Each call builds a new DTO from the two flags as they are
    /// at that moment.
    /// </summary>
    public override Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options) {
      return new Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemUnicodePwdParamsDto() {
        GenerateEnabled = IsGenerateLinkVisible,
        SpelloutEnabled = IsSpelloutLinkVisible
      };
    }

    public override void FromDto(Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemParamsDto dto) {
      // This is a direct cast. A DTO of any other subtype throws InvalidCastException, and a null
      // DTO passes the cast but fails on the next line when its members are read.
      var unicodePwdParamsDto = (Models.WebApp.WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemUnicodePwdParamsDto)dto;

      IsGenerateLinkVisible = unicodePwdParamsDto.GenerateEnabled;
      IsSpelloutLinkVisible = unicodePwdParamsDto.SpelloutEnabled;
    }
  }
}
