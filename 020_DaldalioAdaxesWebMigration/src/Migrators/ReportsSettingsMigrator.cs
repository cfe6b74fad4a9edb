/*
 * Converts the legacy reports component's visibility tree into the new Web interface reports
 * settings, and supplies default values for those settings. MigrateCore walks report types, their
 * subtypes and their reports, skips any hidden branch, and maps each visible report key through a
 * name-to-ID table into one set of report IDs. That set, together with whether anything was
 * hidden, decides between showing all reports and overviews or showing only the listed reports.
 * SetDefaultsCore writes a fixed value to each reports setting, and both methods write only
 * through the settings object given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    internal class ReportsSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Settings object that every write in this class goes to; the constructor makes sure it is
        /// never null.
        /// </summary>
        private IAdmWebUIReportsSettings target;

        /// <summary>
        /// Maps legacy report keys, compared without regard to case, to report IDs. A value may
        /// hold several comma-separated IDs, and several keys may share one ID (the three
        /// "...OnlyOrganizationalUnits" keys, for example), so the caller must merge and
        /// deduplicate the results.
        /// </summary>
        private readonly Dictionary<string, string> reportsNameDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // User
            { "allUsers", "30E00DC3-F996-487E-8776-BB6A6AB3ED5E" },
            { "recentlyCreatedUsers", "72DBCACC-DABE-43EF-A1AC-C8C258391306" },
            { "recentlyModifiedUsers", "07A63F9C-FB9B-4574-A17C-6DC0306B922C" },
            { "usersWithoutManagers", "9D8C9256-066C-4030-96B3-715E7587477D" },
            { "managerBasedUsers", "075F6421-DC6F-4AAA-A93E-96F520F5BD98" },
            { "recentlyLoggedOnUsers", "CE48FFF6-C162-4A13-93C0-72A6F7DE5C81" },
            { "usersNeverLoggedOn", "C86B5EAF-81B7-4830-91DE-9DD6491A09DD" },
            { "userAccountStatus", "48FFCF8F-345C-414E-B07D-65C394419653,2304E928-194B-4870-9523-31BB72427657" },
            { "lockedOutUsers", "28CEEBB6-E79A-43A2-BB77-19BAB7657BA3" },
            { "accountExpiredUsers", "9883AAFA-B79A-47FB-ABDD-13B811EE9668" },
            { "recentlyAccountExpiredUsers", "DA7EA45D-D998-49BA-8F14-68560E694598" },
            { "inactiveUsers", "6AEF9105-F28F-4957-8EC1-E1D4CB923935" },
            { "soonToExpireUserAccounts", "F0FE5CA8-87E0-4857-8C02-BCB0DE8F3738" },
            { "accountNeverExpiryUsers", "2F1EEBA9-D6F8-4C6F-A605-0CA3F4E2831F" },
            { "usersWhoCannotChangeTheirPassword", "E5F9D739-F9A4-47E7-9592-1A67B0C651A0" },
            { "usersWhosePasswordNeverExpires", "49A8242C-3F6B-403B-8FD0-FAAA81D91CC2" },
            { "passwordExpiredUsers", "FD44352C-BC19-44F7-AAC4-D1039BCD8959" },
            { "soonToExpireUserPasswords", "8F67088B-CED9-4C22-A58A-60B3EDE824CB" },
            { "passwordChangedUsers", "2FE80FAF-F39D-4054-BC22-1046F2F21EFC" },
            { "passwordUnchangedUsers", "D802425E-5AEF-4F72-A854-220984ECFE54" },

            // Group
            { "allGroups", "C5C5CA3F-83F2-4BF7-AB0C-6C3CC287FDBF" },
            { "groupsWithoutMembers", "E2532653-EAF6-4F59-9593-D302626A7575" },
            { "groupMembers", "9726BEBC-5E6D-4FCB-8271-FEBC2A6ABDF7" },
            { "managedGroups", "8A48B5C2-4225-4B17-B651-C7FF0C61DE1A" },
            { "unmanagedGroups", "611F39EA-1D7C-475B-8DCA-7E4BC85BBF61" },
            { "recentlyCreatedGroups", "8A0C2C09-3306-4AD9-8F37-6FEA368D7378" },
            { "recentlyModifiedGroups", "C8E395FF-5C2B-4CE0-BD54-7B533C65AE8D" },

            // Computer
            { "workstationComputers", "AD30B25C-1E1F-4C2E-9409-F4EF6232C34C" },
            { "domainControllers", "3392B007-153C-43A0-AEAC-4C8EAE1CBB6C" },
            { "osBasedReport", "7FA50FB9-F646-4FCB-B4D9-299BB8D083DC" },
            { "computersTrustedForDelegation", "E7A27041-F504-4FCD-8832-EF042C9BBEE6" },
            { "recentlyCreatedComputers", "530785AF-B909-4F10-AFA7-B945ACAFE0BC" },
            { "recentlyModifiedComputers", "CA5CDA08-5E87-4EF9-BD0C-AFCB91370C1E" },
            { "managedComputers", "D9E98CB3-AB20-481F-A4F3-480691114675" },
            { "unmanagedComputers", "E9D2A8DF-A5CA-410D-98A6-E02B81D5D56E" },
            { "inactiveComputers", "E203A648-3806-4782-BDBF-3C37C7DB900F" },
            { "computerStatusReport", "F271D8FA-0288-4CE3-8E23-B6ABD7FD9D52,C1E62E54-817E-40DC-991B-C089B2334FA9" },

            // OU
            { "allOrganizationalUnits", "9DCC0326-359B-4F1B-B194-5158830F440D" },
            { "emptyOrganizationalUnits", "D52F46A9-9E68-4D34-940C-1D3A1E34B0FA" },
            { "usersOnlyOrganizationalUnits", "E1DE708C-298D-4F1D-B707-4EB95FDBB26A" },
            { "computersOnlyOrganizationalUnits", "E1DE708C-298D-4F1D-B707-4EB95FDBB26A" },
            { "groupsOnlyOrganizationalUnits", "E1DE708C-298D-4F1D-B707-4EB95FDBB26A" },
            { "recentlyCreatedOrganizationalUnits", "C421DB6A-DCDE-4C7F-AEB3-D449F6EFF553" },
            { "recentlyModifiedOrganizationalUnits", "BB89C0C1-DBE0-42EB-99F4-E1AA2C146E85" },

            // Mailbox
            { "mailboxEnabledUsers", "5DF3E22E-15E4-4593-A5A7-1E6D6A1E5FE8" },
            { "usersWithoutMailbox", "D37535D2-18CE-4B9C-80E5-38141C57FE69" },
            { "mailEnabledUsers", "16DDD8C1-A079-4460-AF0A-9E748749A77C" },
            { "mailEnabledGroups", "3D468A41-8A3E-4F3E-8436-F2A2D56B1404" },
            { "defaultSendingSize", "E256C9CC-2370-40D7-910A-FCA60559323F" },
            { "restrictedSendingSize", "5830823F-236F-42DE-B044-9DE78B457517" },
            { "defaultRecipientSize", "E3AA19BB-80CB-4E3D-960C-63E0BE3B6E94" },
            { "restrictedRecipientSize", "8756D83F-F2A0-439A-A54A-262E1E08CEFE" },
            { "defaultReceivingSize", "74D5392E-04BD-4AC0-B4BA-AE27858CBF65" },
            { "restrictedReceivingSize", "9A9BDCA5-D8AC-4DAE-A5EF-2783F501BF06" },
            { "defaultStorageLimit", "CD7DBAC8-A5A8-461A-A329-62B20610AFC3" },
            { "mailboxSizeLimits", "E296D8CA-08A8-4846-9085-B61E4A309F3F" },
            { "usersHiddenFromExchangeAddressLists", "D32B462A-E167-46E3-A84F-4728865DBBC4" },
            { "acceptMessagesFromEveryone", "BB8E4B67-526F-4729-B079-3FB6BD30BBCE" },
            { "acceptMessagesRestricted", "C533F754-8AD9-4C2D-A967-0E2195290343" },
            { "usersMailForwardedTo", "DE548762-000B-4891-9599-72E1FEEDE466" },
            { "owaEnabled", "2C689BB5-EBCF-415D-A582-D9653C959E35" },
            { "owaDisabled", "0FB8B4D0-75E6-4F9E-89C2-0012F13E4B37" },
            { "pop3Enabled", "B94617C4-01D5-4090-A671-66132CDBDD8D" },
            { "pop3Disabled", "4DF25CA9-6446-4E9B-A266-D3C1F2329B9B" },
            { "imap4Enabled", "32CDAF86-BD92-4BF9-8FD1-534F66E866BC" },
            { "imap4Disabled", "6B35F3A8-3335-4DBE-9954-2560324D4067" },
            { "activeSyncEnabled", "7A7A5A8B-5F70-4B35-97CD-343FDABEB790" },
            { "activeSyncDisabled", "A3A2B8DF-11A6-4256-8669-64DAD260F44D" },
            { "distributionListMembers", "A78E2BC5-8D16-4E35-8C4A-BAF14AC8995C" },
            { "nonDistributionListMembers", "A78E2BC5-8D16-4E35-8C4A-BAF14AC8995C" },
            { "distributionLists", "3D468A41-8A3E-4F3E-8436-F2A2D56B1404" },
        };

        /// <summary>
        /// Rejects a null target at once, so the migrate and default methods can use the field
        /// without checks.
        /// </summary>
        public ReportsSettingsMigrator(IAdmWebUIReportsSettings target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <summary>
        /// Hidden entries are left out, and hiding anything at any level switches the result from
        /// "show all" to "show specific".
        /// </summary>
        protected override void MigrateCore(object source)
        {
            // The source must be a ReportsComponentElement; any other type makes this cast throw
            // InvalidCastException.
            ReportsComponentElement legacySettings = (ReportsComponentElement)source;
            // A set, because different keys can yield the same ID. For example, usersOnly-,
            // computersOnly- and groupsOnlyOrganizationalUnits all add one ID, so the set grows by
            // one, not three.
            var reportIdsSet = new HashSet<string>();
            // Stays true only if no type, subtype or report is hidden. Keys missing from the table
            // do not clear it.
            bool allReportsMigrated = true;

            using (new SectionMark("SpecificReports"))
            {
                foreach (ReportTypeElement reportType in legacySettings.Reports)
                {
                    // A hidden type skips all of its subtypes and reports, and it clears the flag
                    // once, not once per child.
                    if (!reportType.Visible)
                    {
                        allReportsMigrated = false;
                        continue;
                    }

                    foreach (ReportSubtypeElement reportSubtype in reportType.Subtypes)
                    {
                        if (!reportSubtype.Visible)
                        {
                            allReportsMigrated = false;
                            continue;
                        }

                        foreach (ReportElement report in reportSubtype.Reports)
                        {
                            if (!report.Visible)
                            {
                                allReportsMigrated = false;
                                continue;
                            }

                            // Returns null for a key that is not in the table, so such a report
                            // adds nothing and is dropped without notice.
                            var reportIds = ConvertReportIds(report.Key);
                            if (reportIds != null)
                            {
                                reportIdsSet.UnionWith(reportIds);
                            }
                        }
                    }
                }
            }

            // If no visible report maps to an ID, none of the target's reports settings are
            // written here.
            if (reportIdsSet.Count > 0)
            {
                target.ShowReportsEnabled = true;

                // With nothing hidden, every report and overview is enabled in "show all" mode,
                // and SpecificReports is left as it was.
                if (allReportsMigrated)
                {
                    target.ShowOverviewsEnabled = true;

                    target.OverviewVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.modeShowAll;
                    target.ReportsVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.modeShowAll;
                }
                else
                {
                    // Only the collected IDs are listed. They come from a HashSet, so their order
                    // is not defined, and ShowOverviewsEnabled is not changed on this path.
                    target.ReportsVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.modeShowSpecific;
                    target.SpecificReports = reportIdsSet.ToArray();
                }
            }
        }

        /// <summary>
        /// Each setting is written inside its own SectionMark named after that setting. Reports and
        /// overviews start disabled with empty specific lists, and the scheduling, recently-viewed,
        /// self-scheduling and pinning features start enabled.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            using (new SectionMark("ShowOverviewsEnabled"))
            {
                target.ShowOverviewsEnabled = false;
            }

            using (new SectionMark("OverviewVisibilityMode"))
            {
                target.OverviewVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.modeShowAll;
            }

            using (new SectionMark("SpecificOverviews"))
            {
                // An empty array rather than null, which pairs with the "show all" mode set just
                // above.
                target.SpecificOverviews = new string[0];
            }

            using (new SectionMark("ShowReportsEnabled"))
            {
                target.ShowReportsEnabled = false;
            }

            using (new SectionMark("ReportsVisibilityMode"))
            {
                target.ReportsVisibilityMode = ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.modeShowAll;
            }
            
            using (new SectionMark("SpecificReports"))
            {
                target.SpecificReports = new string[0];
            }

            using (new SectionMark("ShowScheduledReportsEnabled"))
            {
                target.ShowScheduledReportsEnabled = true;
            }

            using (new SectionMark("ShowRecentlyViewedReportsEnabled"))
            {
                target.ShowRecentlyViewedReportsEnabled = true;
            }

            using (new SectionMark("SelfSchedulingOfReportsEnabled"))
            {
                target.SelfSchedulingOfReportsEnabled = true;
            }

            using (new SectionMark("PinningOfReportsEnabled"))
            {
                target.PinningOfReportsEnabled = true;
            }
        }

        /// <summary>
        /// The lookup ignores case through the dictionary's comparer. For example,
        /// "UserAccountStatus" finds the "userAccountStatus" entry and splits it into a two-element
        /// array. An unknown name gives null, and a null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        private string[] ConvertReportIds(string reportName)
        {
            string result;
            if (reportsNameDict.TryGetValue(reportName, out result))
            {
                // A single-ID value splits into a one-element array, so the caller always gets an
                // array for a known key.
                return result.Split(',');
            }

            return null;
        }
    }
}
