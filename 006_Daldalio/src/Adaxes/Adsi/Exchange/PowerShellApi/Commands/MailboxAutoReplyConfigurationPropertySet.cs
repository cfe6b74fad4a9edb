/*
 * Holds a mailbox's automatic-reply settings as named PowerShell properties. The constructor
 * registers each property, and the typed accessors read and write them. Each accessor looks up its
 * property by the same name constant used at registration, so a new setting needs both. Enum
 * properties go through shared enum converters, the two times through the shared date-time
 * converter, and the rest have no converter.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class MailboxAutoReplyConfigurationPropertySet : PSPropertySet
{
    /// <summary>
    /// These converters are static and built once, so every instance shares them.
    /// </summary>
    static readonly EnumPSPropertyConverter OofStateConverter = new(typeof(OofState));
    static readonly EnumPSPropertyConverter ExternalAudienceConverter = new(typeof(ExternalAudience));

    public const string AutoReplyStateName = "AutoReplyState";
    public const string StartTimeName = "StartTime";
    public const string EndTimeName = "EndTime";
    public const string InternalMessageName = "InternalMessage";
    public const string ExternalAudienceName = "ExternalAudience";
    public const string ExternalMessageName = "ExternalMessage";
    public const string AutoDeclineFutureRequestsWhenOOFName = "AutoDeclineFutureRequestsWhenOOF";
    public const string DeclineEventsForScheduledOOFName = "DeclineEventsForScheduledOOF";
    public const string DeclineAllEventsForScheduledOOFName = "DeclineAllEventsForScheduledOOF";
    public const string DeclineMeetingMessageName = "DeclineMeetingMessage";
    public const string CreateOOFEventName = "CreateOOFEvent";
    public const string OOFEventSubjectName = "OOFEventSubject";

    public MailboxAutoReplyConfigurationPropertySet()
    {
        // Each key registered here must match the constant that its accessor looks up below.
        Properties.Add(
            AutoReplyStateName,
            new PSProperty(
                AutoReplyStateName,
                OofStateConverter
            )
        );

        // Start and end times use the shared date-time converter, and their accessors read them as
        // DateTime?.
        Properties.Add(
            StartTimeName,
            new PSProperty(
                StartTimeName,
                DateTimePropertyConverter.Instance
            )
        );

        Properties.Add(
            EndTimeName,
            new PSProperty(
                EndTimeName,
                DateTimePropertyConverter.Instance
            )
        );

        // Messages and flags get no converter, so they rely on PSProperty's default handling.
        Properties.Add(
            InternalMessageName,
            new PSProperty(InternalMessageName)
        );

        Properties.Add(
            ExternalAudienceName,
            new PSProperty(
                ExternalAudienceName,
                ExternalAudienceConverter
            )
        );

        Properties.Add(
            ExternalMessageName,
            new PSProperty(ExternalMessageName)
        );

        Properties.Add(
            AutoDeclineFutureRequestsWhenOOFName,
            new PSProperty(AutoDeclineFutureRequestsWhenOOFName)
        );

        Properties.Add(
            DeclineEventsForScheduledOOFName,
            new PSProperty(DeclineEventsForScheduledOOFName)
        );

        Properties.Add(
            DeclineAllEventsForScheduledOOFName,
            new PSProperty(DeclineAllEventsForScheduledOOFName)
        );

        Properties.Add(
            DeclineMeetingMessageName,
            new PSProperty(DeclineMeetingMessageName)
        );

        Properties.Add(
            CreateOOFEventName,
            new PSProperty(CreateOOFEventName)
        );

        Properties.Add(
            OOFEventSubjectName,
            new PSProperty(OOFEventSubjectName)
        );
    }

    public OofState AutoReplyState
    {
        // OofState.Disabled is passed as the fallback value.
        get { return Properties[AutoReplyStateName].GetValueAs<OofState>(OofState.Disabled); }
        set { Properties[AutoReplyStateName].Value = value; }
    }

    public DateTime? StartTime
    {
        get { return Properties[StartTimeName].GetValueAs<DateTime?>(); }
        // No fallback is passed, so the result is whatever GetValueAs returns for DateTime?.
        set { Properties[StartTimeName].Value = value; }
    }

    public DateTime? EndTime
    {
        get { return Properties[EndTimeName].GetValueAs<DateTime?>(); }
        set { Properties[EndTimeName].Value = value; }
    }

    public string InternalMessage
    {
        get { return Properties[InternalMessageName].GetValueAs<string>(); }
        set { Properties[InternalMessageName].Value = value; }
    }

    public ExternalAudience ExternalAudience
    {
        // ExternalAudience.None is passed as the fallback value.
        get { return Properties[ExternalAudienceName].GetValueAs<ExternalAudience>(ExternalAudience.None); }
        set { Properties[ExternalAudienceName].Value = value; }
    }

    public string ExternalMessage
    {
        get { return Properties[ExternalMessageName].GetValueAs<string>(); }
        set { Properties[ExternalMessageName].Value = value; }
    }

    public bool AutoDeclineFutureRequestsWhenOOF
    {
        // Bool accessors pass no fallback, so they rely on GetValueAs's default.
        get { return Properties[AutoDeclineFutureRequestsWhenOOFName].GetValueAs<bool>(); }
        set { Properties[AutoDeclineFutureRequestsWhenOOFName].Value = value; }
    }

    public bool DeclineEventsForScheduledOOF
    {
        get { return Properties[DeclineEventsForScheduledOOFName].GetValueAs<bool>(); }
        set { Properties[DeclineEventsForScheduledOOFName].Value = value; }
    }

    public bool DeclineAllEventsForScheduledOOF
    {
        get { return Properties[DeclineAllEventsForScheduledOOFName].GetValueAs<bool>(); }
        set { Properties[DeclineAllEventsForScheduledOOFName].Value = value; }
    }

    public string DeclineMeetingMessage
    {
        get { return Properties[DeclineMeetingMessageName].GetValueAs<string>(); }
        set { Properties[DeclineMeetingMessageName].Value = value; }
    }

    public bool CreateOOFEvent
    {
        get { return Properties[CreateOOFEventName].GetValueAs<bool>(); }
        set { Properties[CreateOOFEventName].Value = value; }
    }

    public string OOFEventSubject
    {
        get { return Properties[OOFEventSubjectName].GetValueAs<string>(); }
        set { Properties[OOFEventSubjectName].Value = value; }
    }
}
