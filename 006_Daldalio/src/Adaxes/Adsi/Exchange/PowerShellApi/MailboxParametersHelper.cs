/*
 * Builds the Exchange identity of a mailbox's calendar folder and reads that folder's permissions
 * through an Exchange PowerShell API adapter, turning them into calendar permission objects.
 * GetCalendarPermissions first resolves the calendar identity, then runs the folder permission
 * command. It batches every named user through the adapter's principal reference converter and
 * maps each entry to an object reference plus a calendar right. Anonymous and Default entries
 * become well-known SIDs instead of converted principals. Access rights map one to one onto the
 * calendar right enumeration, except Editor, which is split by sharing flags.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal static class MailboxParametersHelper
{
    /// <summary>
    /// Finds the calendar folder name with the folder statistics command scoped to Calendar and
    /// joins it to the target identity; e.g. target identity user1 and a folder named Kalender give
    /// user1:\Kalender.
    /// </summary>
    public static string GetMailboxCalendarIdentity(IAdmObject admObject,
        IMailParametersExchangeApiAdapter apiAdapter)
    {
        try
        {
            var commandUsedToGetFolderStatistics = new GetMailboxFolderStatisticsCommand();
            commandUsedToGetFolderStatistics.FolderScope = "Calendar";
            apiAdapter.ExecuteIdentityPSCommand(commandUsedToGetFolderStatistics, admObject);
            var folderStatistics = commandUsedToGetFolderStatistics.GetResultObjects();
            // A single result is taken as the calendar whatever its FolderType.
            if (folderStatistics.Count == 1)
            {
                return BuildMailboxCalendarIdentity(admObject,
                    apiAdapter, folderStatistics[0].Name);
            }

            // With several results, the first whose FolderType is Calendar, compared without case,
            // wins. Zero results fall through to the default.
            foreach (var folderStatistic in folderStatistics)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    folderStatistic.FolderType, "Calendar"))
                {
                    return BuildMailboxCalendarIdentity(admObject,
                        apiAdapter, folderStatistic.Name);
                }
            }
        }
        catch (Exception)
        {
        }

        // Any exception from the command, or no matching folder, ends here with the folder name
        // Calendar.
        return GetDefaultMailboxCalendarIdentity(admObject, apiAdapter);
    }

    public static IList<AdmExchangeCalendarPermission> GetCalendarPermissions(
        IAdmObject admObject, IMailParametersExchangeApiAdapter apiAdapter, bool skipAnonymous)
    {
        var command = new GetMailboxFolderPermissionCommand
        {
            Identity = GetMailboxCalendarIdentity(admObject, apiAdapter)
        };
        apiAdapter.ExecuteIdentityPSCommand(command, admObject);
        var calendarPermissions = command.GetResultObjects();
        // This first pass only registers each named user with the converter, so
        // ConvertAllToObjectReferences can resolve them together and the second loop can look each
        // one up. Anonymous, Default and nameless entries are left out because they are never
        // converted.
        foreach (var calendarPermission in calendarPermissions)
        {
            if (!calendarPermission.IsAnonymousUser && !calendarPermission.IsDefaultUser
                && !string.IsNullOrEmpty(calendarPermission.User))
            {
                apiAdapter.PrincipalReferenceConverter.AddApiSpecificObjectId(
                    calendarPermission.User);
            }
        }
        apiAdapter.PrincipalReferenceConverter.ConvertAllToObjectReferences();

        // The capacity is an upper bound, since skipped entries make the list shorter.
        var result = new List<AdmExchangeCalendarPermission>(calendarPermissions.Count);
        foreach (var calendarPermission in command.GetResultObjects())
        {
            AdmObjectReference objectRef;
            if (calendarPermission.IsAnonymousUser)
            {
                // With skipAnonymous the Anonymous entry is dropped; otherwise it maps to the
                // World (Everyone) SID.
                if (skipAnonymous) { continue; }
                objectRef = AdmObjectReference.CreateFromSid(
                    new Sid(System.Security.Principal.WellKnownSidType.WorldSid, null));
            }
            else if (calendarPermission.IsDefaultUser)
            {
                // The Default entry maps to the This Organization SID.
                objectRef = AdmObjectReference.CreateFromSid(
                    new Sid(System.Security.Principal.WellKnownSidType.ThisOrganizationSid, null));
            }
            else if (string.IsNullOrEmpty(calendarPermission.User))
            {
                // Entries with no user are dropped.
                continue;
            }
            else
            {
                objectRef = apiAdapter.PrincipalReferenceConverter.ConvertToObjectReference(
                    calendarPermission.User);
            }
            var right = ConvertToCalendarRight(calendarPermission.AccessRights,
                calendarPermission.SharingPermissionFlags);
            var permission = new AdmExchangeCalendarPermission(objectRef, right);
            result.Add(permission);
        }

        return result;
    }

    /// <summary>
    /// Maps a folder access right to a calendar right; only Editor looks at the sharing flags.
    /// </summary>
    private static ADM_EXCHANGE_CALENDAR_RIGHT_ENUM ConvertToCalendarRight(
        MailboxFolderAccessRight accessRights,
        MailboxFolderSharingPermissionFlags sharingPermissionFlags)
    {
        // Despite its name this holds the CanViewPrivateItems flag: a delegate without it gets the
        // plain delegate right, with it the delegate-and-private-events right.
        const MailboxFolderSharingPermissionFlags
            sharingWithoutPrivate = MailboxFolderSharingPermissionFlags.CanViewPrivateItems;

        switch (accessRights)
        {
            case MailboxFolderAccessRight.None:
                return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_NONE;
            case MailboxFolderAccessRight.AvailabilityOnly:
                return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
                    .ADM_EXCHANGE_CALENDAR_RIGHT_AVAILABILITYONLY;
            case MailboxFolderAccessRight.LimitedDetails:
                return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
                    .ADM_EXCHANGE_CALENDAR_RIGHT_LIMITEDDETAILS;
            case MailboxFolderAccessRight.Reviewer:
                return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
                    .ADM_EXCHANGE_CALENDAR_RIGHT_REVIEWER;
            case MailboxFolderAccessRight.Editor:
                // Trace: Editor without Delegate gives EDITOR even if CanViewPrivateItems is set.
                // Editor with Delegate alone gives DELEGATE. Editor with Delegate and
                // CanViewPrivateItems gives DELEGATEANDPRIVATEEVENTS.
                if ((sharingPermissionFlags & MailboxFolderSharingPermissionFlags.Delegate) == 0)
                {
                    return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
                        .ADM_EXCHANGE_CALENDAR_RIGHT_EDITOR;
                }
                else if ((sharingPermissionFlags & sharingWithoutPrivate) == 0)
                {
                    return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
                        .ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATE;
                }
                else
                {
                    return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
                        .ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATEANDPRIVATEEVENTS;
                }
            // Custom and any value not listed above map to CUSTOM.
            case MailboxFolderAccessRight.Custom:
            default:
                return ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_CUSTOM;
        }
    }

    private static string GetDefaultMailboxCalendarIdentity(IAdmObject admObject,
        IMailParametersExchangeApiAdapter apiAdapter)
    {
        return BuildMailboxCalendarIdentity(admObject, apiAdapter,
            "Calendar");
    }

    private static string BuildMailboxCalendarIdentity(IAdmObject admObject,
        IMailParametersExchangeApiAdapter apiAdapter, string calendarFolderName)
    {
        // Produces the mailbox:\folder form that the folder permission command receives as its
        // Identity.
        return apiAdapter.GetTargetObjectIdentity(admObject) + @":\" + calendarFolderName;
    }
}
