using System;
using System.Linq;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
  /// <summary>
  /// Exchange Mailbox settings.
  /// </summary>
  public class CreateExchangeMailboxSettings 
  {
    /// <summary>
    /// Gets or sets whether an administrator can specify a custom mailbox alias when creating a new mailbox.
    /// </summary>
    [XmlAttribute("customAliasEnabled")]
    public bool CustomAliasEnabled
    {
      get { return customAliasEnabled; }
      set { customAliasEnabled = value; }
    }

    /// <summary>
    /// Gets or sets a default mailbox alias that will be suggested to an administrator when creating a mailbox.
    /// </summary>
    [XmlAttribute("customAlias")]
    public string CustomAlias
    {
      get { return customAlias; }
      set { customAlias = value; }
    }

    /// <summary>
    /// Gets or sets whether the 'mailbox alias' categorization parameter is hidden from an administrator when creating a mailbox.
    /// </summary>
    [XmlAttribute("aliasHidden")]
    public bool AliasHidden
    {
      get { return aliasHidden; }
      set { aliasHidden = value; }
    }

    /// <summary>
    /// Gets or sets whether an administrator can override the default mailbox database.
    /// </summary>
    [XmlAttribute("defaultMailboxDBEnabled")]
    public bool DefaultMailboxDBEnabled
    {
      get { return defaultMailboxDbEnabled; }
      set { defaultMailboxDbEnabled = value; }
    }

    /// <summary>
    /// Gets or sets a mailbox database that will be suggested to an administrator
    /// when creating a mailbox. This property is specified as a string.
    /// Use this property to be compatible with old parameter format.
    /// If you need to specify more than one database, use the DefaultMailboxDBIds property.
    /// </summary>
    [XmlAttribute("defaultMailboxDBId")]
    public string DefaultMailboxDBId
    {
      get { return defaultMailboxDbId; }
      set { defaultMailboxDbId = value; }
    }

    /// <summary>
    /// Gets or sets a list of mailbox databases that will be suggested to an administrator
    /// when creating a mailbox. The list can contain a single mailbox database
    /// or more than one mailbox databases if the geo-replication feature is used. 
    /// </summary>
    [XmlArray("defaultMailboxDBIds")]
    [XmlArrayItem("add")]
    public Guid[] DefaultMailboxDBIds
    {
      get { return defaultMailboxDbIds; }
      set { defaultMailboxDbIds = value; }
    }

    /// <summary>
    /// Gets or sets whether the 'mailbox database' categorization parameter is hidden from an administrator when creating a mailbox.
    /// </summary>
    [XmlAttribute("targetMailboxDBHidden")]
    public bool TargetMailboxDBHidden
    {
      get { return targetMailboxDbHidden; }
      set { targetMailboxDbHidden = value; }
    }

    public CreateExchangeMailboxSettingsDto ToDto()
    {
      // convert to Guids
      Guid[] dbIds = null;
      // The array form wins; the single string id is read only when no array was stored.
      if (this.DefaultMailboxDBIds != null)
      {
        dbIds = this.DefaultMailboxDBIds;
      }
      else
      {
        Guid id;
        // An unparseable string id yields a null value in the DTO rather than an error.
        if (!string.IsNullOrEmpty(DefaultMailboxDBId) && Guid.TryParse(DefaultMailboxDBId, out id))
        {
          dbIds = new Guid[] { id };
        }
      }
      
      return new CreateExchangeMailboxSettingsDto()
      {
        Alias = new FieldOptionsDto<string>()
        {
          Enabled = CustomAliasEnabled,
          Value = CustomAlias,
          Hidden = AliasHidden
        },
        MailboxDb = new MailboxDBOptionsDto()
        {
          Enabled = DefaultMailboxDBEnabled,
          Value = dbIds,
          Hidden = TargetMailboxDBHidden
        }
      };
    }

    public void FromDto(CreateExchangeMailboxSettingsDto dto)
    {
      if (dto.Alias != null)
      {
        CustomAliasEnabled = dto.Alias.Enabled;
        CustomAlias = dto.Alias.Value;
        // A null Hidden keeps the current flag, while Enabled and Value are always overwritten.
        if (dto.Alias.Hidden != null)
        {
          AliasHidden = dto.Alias.Hidden.Value;
        }
      }

      if (dto.MailboxDb != null)
      {
        // convert from Guids
        string id = null;
        // The string form is filled only for exactly one database; zero or several leave it null,
        // so older readers see no single default.
        if (dto.MailboxDb.Value != null && dto.MailboxDb.Value.Length == 1)
        {
          id = ExchangePropertiesSettingsDto.IdToString(dto.MailboxDb.Value[0]);
        }

        DefaultMailboxDBEnabled = dto.MailboxDb.Enabled;
        DefaultMailboxDBId = id;
        // The array is always stored as given, null included, so the next ToDto reads it ahead of
        // the string form.
        DefaultMailboxDBIds = dto.MailboxDb.Value;
        // Same rule as for the alias: a null Hidden leaves TargetMailboxDBHidden as it was.
        if (dto.MailboxDb.Hidden != null)
        {
          TargetMailboxDBHidden = dto.MailboxDb.Hidden.Value;
        }
      }
    }

    private bool customAliasEnabled;
    private string customAlias;
    private bool aliasHidden;

    private bool defaultMailboxDbEnabled;
    private string defaultMailboxDbId;
    private Guid[] defaultMailboxDbIds;
    private bool targetMailboxDbHidden;
  }
}
