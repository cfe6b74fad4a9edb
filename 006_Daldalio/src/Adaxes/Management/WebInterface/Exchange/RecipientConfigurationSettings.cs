using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
  /// <summary>
  /// Automatic replies settings.
  /// </summary>
  public class ExchangeAutomaticRepliesSettings
  {
    /// <summary>
    /// Gets or sets whether the "Automatic replies (Out of office message)" switch is enabled.
    /// </summary>
    [XmlAttribute("automaticRepliesSwitchEnabled")]
    public bool AutomaticRepliesSwitchEnabled
    {
      get { return automaticRepliesSwitchEnabled; }
      set { automaticRepliesSwitchEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the "Send replies only during the specified time period" setting is enabled.
    /// </summary>
    [XmlAttribute("timePeriodEnabled")]
    public bool TimePeriodEnabled
    {
      get { return timePeriodEnabled; }
      set { timePeriodEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the "Send replies to people inside my organization" setting is enabled.
    /// </summary>
    [XmlAttribute("insideMyOrganizationEnabled")]
    public bool InsideMyOrganizationEnabled
    {
      get { return insideMyOrganizationEnabled; }
      set { insideMyOrganizationEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the "Send replies to people outside my organization" setting is enabled.
    /// </summary>
    [XmlAttribute("outsideMyOrganizationEnabled")]
    public bool OutsideMyOrganizationEnabled
    {
      get { return outsideMyOrganizationEnabled; }
      set { outsideMyOrganizationEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the "Block calendar items from the requester in the response messages" setting is enabled.
    /// </summary>
    [XmlAttribute("blockCalendarEnabled")]
    public bool BlockCalendarEnabled
    {
      get { return blockCalendarEnabled; }
      set { blockCalendarEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the "Decline all meeting requests" setting is enabled.
    /// </summary>
    [XmlAttribute("autoDeclineNewInvitationsEnabled")]
    public bool AutoDeclineNewInvitationsEnabled
    {
      get { return autoDeclineNewInvitationsEnabled; }
      set { autoDeclineNewInvitationsEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the "Delete all meeting requests and meeting cancellations" setting is enabled.
    /// </summary>
    [XmlAttribute("declineAllMeetingsEnabled")]
    public bool DeclineAllMeetingsEnabled
    {
      get { return declineAllMeetingsEnabled; }
      set { declineAllMeetingsEnabled = value; }
    }

    public ExchangeAutomaticRepliesSettingsDto ToDto()
    {
      return new ExchangeAutomaticRepliesSettingsDto()
      {
        AutomaticRepliesSwitchEnabled = this.AutomaticRepliesSwitchEnabled,
        InsideMyOrganizationEnabled = this.InsideMyOrganizationEnabled,
        OutsideMyOrganizationEnabled = this.OutsideMyOrganizationEnabled,
        TimePeriodEnabled = this.TimePeriodEnabled,
        BlockCalendarEnabled = this.BlockCalendarEnabled,
        AutoDeclineNewInvitationsEnabled = this.AutoDeclineNewInvitationsEnabled,
        DeclineAllMeetingsEnabled = this.DeclineAllMeetingsEnabled
      };
    }

    public void FromDto(ExchangeAutomaticRepliesSettingsDto dto)
    {
      // Every flag is copied unconditionally, so a DTO with default values resets all of them to
      // false.
      AutomaticRepliesSwitchEnabled = dto.AutomaticRepliesSwitchEnabled;
      TimePeriodEnabled = dto.TimePeriodEnabled;
      InsideMyOrganizationEnabled = dto.InsideMyOrganizationEnabled;
      OutsideMyOrganizationEnabled = dto.OutsideMyOrganizationEnabled;
      BlockCalendarEnabled = dto.BlockCalendarEnabled;
      AutoDeclineNewInvitationsEnabled = dto.AutoDeclineNewInvitationsEnabled;
      DeclineAllMeetingsEnabled = dto.DeclineAllMeetingsEnabled;
    }

    private bool automaticRepliesSwitchEnabled;
    private bool timePeriodEnabled;
    private bool insideMyOrganizationEnabled;
    private bool outsideMyOrganizationEnabled;
    private bool blockCalendarEnabled;
    private bool autoDeclineNewInvitationsEnabled;
    private bool declineAllMeetingsEnabled;
  }

  /// <summary>
  /// Booking Delegates settings.
  /// </summary>
  public class ExchangeBookingDelegatesSettings
  {
    /// <summary>
    /// Gets or sets whether 'Resource delegates' are enabled.
    /// </summary>
    [XmlAttribute("delegatesEnabled")]
    public bool DelegatesEnabled
    {
      get { return delegatesEnabled; }
      set { delegatesEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether 'Automatically accept' is enabled.
    /// </summary>
    [XmlAttribute("bookingRequestsEnabled")]
    public bool BookingRequestsEnabled
    {
      get { return bookingRequestsEnabled; }
      set { bookingRequestsEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether 'Automatically accept out-of-policy meeting requests' is enabled.
    /// </summary>
    [XmlAttribute("outOfPolicyRequestsEnabled")]
    public bool OutOfPolicyRequestsEnabled
    {
      get { return outOfPolicyRequestsEnabled; }
      set { outOfPolicyRequestsEnabled = value; }
    }

    public ExchangeBookingDelegatesSettingsDto ToDto()
    {
      return new ExchangeBookingDelegatesSettingsDto()
      {
        DelegatesEnabled = DelegatesEnabled,
        BookingRequestsEnabled = BookingRequestsEnabled,
        OutOfPolicyRequestsEnabled = OutOfPolicyRequestsEnabled
      };
    }

    public void FromDto(ExchangeBookingDelegatesSettingsDto dto)
    {
      // No null checks: every flag in the DTO overwrites the stored one.
      DelegatesEnabled = dto.DelegatesEnabled;
      BookingRequestsEnabled = dto.BookingRequestsEnabled;
      OutOfPolicyRequestsEnabled = dto.OutOfPolicyRequestsEnabled;
    }

    private bool delegatesEnabled;
    private bool bookingRequestsEnabled;
    private bool outOfPolicyRequestsEnabled;
  }

  /// <summary>
  /// Booking Policies settings.
  /// </summary>
  public class ExchangeBookingPoliciesSettings
  {
    /// <summary>
    /// Gets or sets whether the 'Booking Policies' section is enabled.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    public ExchangeBookingPoliciesSettingsDto ToDto()
    {
      return new ExchangeBookingPoliciesSettingsDto()
      {
        Enabled = Enabled
      };
    }

    public void FromDto(ExchangeBookingPoliciesSettingsDto dto)
    {
      // The DTO value always replaces the stored flag.
      Enabled = dto.Enabled;
    }

    private bool enabled;
  }

  /// <summary>
  /// Calendar Permissions settings.
  /// </summary>
  public class ExchangeCalendarPermissionsSettings
  {
    /// <summary>
    /// Gets or sets whether the Calendar Permissions section is enabled.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    public ExchangeCalendarPermissionsSettingsDto ToDto()
    {
      return new ExchangeCalendarPermissionsSettingsDto()
      {
        Enabled = Enabled
      };
    }

    public void FromDto(ExchangeCalendarPermissionsSettingsDto dto)
    {
      // The DTO value always replaces the stored flag.
      Enabled = dto.Enabled;
    }

    private bool enabled;
  }

  /// <summary>
  /// Calendar settings.
  /// </summary>
  public class ExchangeCalendarSettings
  {
    /// <summary>
    /// Gets or sets whether the Calendar section is enabled.
    /// </summary>
    [XmlAttribute("enabled")]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    public ExchangeCalendarSettingsDto ToDto()
    {
      return new ExchangeCalendarSettingsDto()
      {
        Enabled = Enabled
      };
    }

    public void FromDto(ExchangeCalendarSettingsDto dto)
    {
      // The DTO value always replaces the stored flag.
      Enabled = dto.Enabled;
    }

    private bool enabled;
  }

  /// <summary>
  /// Delegation settings.
  /// </summary>
  public class ExchangeDelegationSettings
  {
    /// <summary>
    /// Gets or sets whether "Send As" is enabled.
    /// </summary>
    [XmlAttribute("sendAsEnabled")]
    public bool SendAsEnabled
    {
      get { return sendAsEnabled; }
      set { sendAsEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether "Send Behalf" is enabled.
    /// </summary>
    [XmlAttribute("sendOnBehalfOfEnabled")]
    public bool SendOnBehalfOfEnabled
    {
      get { return sendOnBehalfOfEnabled; }
      set { sendOnBehalfOfEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether "Full Access" is enabled.
    /// </summary>
    [XmlAttribute("fullAccessEnabled")]
    public bool FullAccessEnabled
    {
      get { return fullAccessEnabled; }
      set { fullAccessEnabled = value; }
    }

    /// <summary>
    /// Gets options for "Full Access" settings.
    /// Note that this object may not exist.
    /// </summary>
    [XmlIgnore]
    public ExchangeFullAccessSettings FullAccessSettings
    {
      // Read-only on purpose; only the serializer sets it, through FullAccessSettingsInternal.
      get { return fullAccessSettings; }
    }

    /// <summary>
    /// Gets options for "Full Access" settings.
    /// Note that this object may not exist.
    /// </summary>
    [XmlElement("fullAccessSettings", Namespace = "http://schemas.example/config")]
    public ExchangeFullAccessSettings FullAccessSettingsInternal
    {
      get { return fullAccessSettings; }
      // A null from deserialization is replaced with defaults, so FullAccessSettings stays
      // non-null after a load.
      set { fullAccessSettings = value ?? new ExchangeFullAccessSettings(); }
    }

    public ExchangeDelegationSettingsDto ToDto()
    {
      return new ExchangeDelegationSettingsDto()
      {
        FullAccessEnabled = FullAccessEnabled,
        SendAsEnabled = SendAsEnabled,
        SendOnBehalfOfEnabled = SendOnBehalfOfEnabled,
        FullAccessSettings = FullAccessSettings != null ? FullAccessSettings.ToDto() : ExchangeFullAccessSettings.ToDefaultDto()
      };
    }

    public void FromDto(ExchangeDelegationSettingsDto dto)
    {
      SendAsEnabled = dto.SendAsEnabled;
      SendOnBehalfOfEnabled = dto.SendOnBehalfOfEnabled;
      FullAccessEnabled = dto.FullAccessEnabled;
      if (dto.FullAccessSettings != null)
      {
        // Updates the existing object in place; it relies on the field never being null, which the
        // initializer and the setter above keep.
        FullAccessSettings.FromDto(dto.FullAccessSettings);
      }
    }

    private bool sendAsEnabled;
    private bool sendOnBehalfOfEnabled;
    private bool fullAccessEnabled;
    /// <summary>
    /// Created up front so FromDto can write into it without checking for null.
    /// </summary>
    private ExchangeFullAccessSettings fullAccessSettings = new ExchangeFullAccessSettings();
  }


  /// <summary>
  /// Delivery Options settings.
  /// </summary>
  public class ExchangeDeliveryOptionsSettings
  {
    /// <summary>
    /// Gets or sets whether the 'Forwarding' section is enabled.
    /// </summary>
    [XmlAttribute("forwardingAddressEnabled")]
    public bool ForwardingAddressEnabled
    {
      get { return forwardingAddressEnabled; }
      set { forwardingAddressEnabled = value; }
    }

    /// <summary>
    /// Gets or sets whether the 'Recipients Limits' section is enabled.
    /// </summary>
    [XmlAttribute("recipientsLimitsEnabled")]
    public bool RecipientsLimitsEnabled
    {
      get { return recipientsLimitsEnabled; }
      set { recipientsLimitsEnabled = value; }
    }

    public ExchangeDeliveryOptionsSettingsDto ToDto()
    {
      return new ExchangeDeliveryOptionsSettingsDto()
      {
        ForwardingAddressEnabled = ForwardingAddressEnabled,
        RecipientsLimitsEnabled = RecipientsLimitsEnabled
      };
    }

    public void FromDto(ExchangeDeliveryOptionsSettingsDto dto)
    {
      // Both flags are always overwritten from the DTO.
      ForwardingAddressEnabled = dto.ForwardingAddressEnabled;
      RecipientsLimitsEnabled = dto.RecipientsLimitsEnabled;
    }

    private bool forwardingAddressEnabled;
    private bool recipientsLimitsEnabled;
  }
}
