/*
 * Keeps four independent flags for the allow, block, wipe and delete mobile-device operations,
 * stored as XML attributes and copied field by field to and from ExchangeMobileDevicesSettingsDto.
 * The flags do not interact in this class; turning on wipe, for instance, leaves the delete flag
 * unchanged.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMobileDevicesSettings
{
    /// <summary>
    /// All flags start false, so a stored element with no attributes deserializes with every
    /// operation turned off.
    /// </summary>
    private bool allowOperationEnabled;
    private bool blockOperationEnabled;
    private bool wipeOperationEnabled;
    private bool deleteOperationEnabled;

    [XmlAttribute("allowOperationEnabled")]
    public bool AllowOperationEnabled
    {
        get => allowOperationEnabled;
        set => allowOperationEnabled = value;
    }

    [XmlAttribute("blockOperationEnabled")]
    public bool BlockOperationEnabled
    {
        get => blockOperationEnabled;
        set => blockOperationEnabled = value;
    }
    
    [XmlAttribute("wipeOperationEnabled")]
    public bool WipeOperationEnabled
    {
        get => wipeOperationEnabled;
        set => wipeOperationEnabled = value;
    }

    [XmlAttribute("deleteOperationEnabled")]
    public bool DeleteOperationEnabled
    {
        get => deleteOperationEnabled;
        set => deleteOperationEnabled = value;
    }

    public ExchangeMobileDevicesSettingsDto ToDto()
    {
        return new ExchangeMobileDevicesSettingsDto
        {
            AllowOperationEnabled = AllowOperationEnabled,
            BlockOperationEnabled = BlockOperationEnabled,
            WipeOperationEnabled = WipeOperationEnabled,
            DeleteOperationEnabled = DeleteOperationEnabled
        };
    }

    /// <summary>
    /// Replaces all four flags from the DTO, so a DTO with only BlockOperationEnabled true leaves
    /// the other three false. The dto argument must be non-null.
    /// </summary>
    public void FromDto(ExchangeMobileDevicesSettingsDto dto)
    {
        AllowOperationEnabled = dto.AllowOperationEnabled;
        BlockOperationEnabled = dto.BlockOperationEnabled;
        WipeOperationEnabled = dto.WipeOperationEnabled;
        DeleteOperationEnabled = dto.DeleteOperationEnabled;
    }
}
