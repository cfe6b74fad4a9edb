/*
 * Detects whether an Exchange organization differs from a reference organization captured at
 * construction. The constructor indexes every object of the reference tree by DN; walking a new
 * tree through VisitOrganization then looks up each visited object by DN and compares its GUID,
 * description and type-specific fields. Any lookup miss, type mismatch or field difference sets
 * isModified, and a final count check catches objects present only in the reference tree. Read
 * IsModified after VisitOrganization has returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class CompareOrganizationVisitor : ExchangeOrganizationVisitor
{
    /// <summary>
    /// Snapshots the reference tree once as a DN-to-object map, so each later comparison is a
    /// single dictionary lookup instead of a second tree walk.
    /// </summary>
    public CompareOrganizationVisitor(ExchangeOrganization originalOrganization)
    {
        var dnMapVisitor = new CreateDN2ObjectMapVisitor();
        dnMapVisitor.VisitOrganization(originalOrganization);
        originalObjectsMap = dnMapVisitor.Result;
    }

    public override void VisitOrganization(ExchangeOrganization organization)
    {
        base.VisitOrganization(organization);
        // Per-object checks only see objects in the new tree, so a deletion is caught here: e.g.
        // reference has 5 objects, new tree matches 4 of them and adds none, so the count is 4 and
        // the trees differ. The check is skipped once a difference is already recorded, because
        // early exits stop counting.
        if (!isModified && totalObjectsCount != originalObjectsMap.Count)
        {
            isModified = true;
        }
    }

    protected override bool VisitMobileDevicesMailboxPolicy(MobileDevicesMailboxPolicy mailboxPolicy)
    {
        if (!base.VisitMobileDevicesMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        // A missing DN, a reference object of another type under that DN, or a changed field all
        // count as a modification; returning false after recording it stops this policy's handling
        // here.
        if (!TryFindOriginalObject(mailboxPolicy, out MobileDevicesMailboxPolicy originalMailboxPolicy)
            || originalMailboxPolicy.AllowNonProvisionableDevices != mailboxPolicy.AllowNonProvisionableDevices
            || originalMailboxPolicy.DevicePasswordEnabled != mailboxPolicy.DevicePasswordEnabled)
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitRentionPolicy(RetentionPolicy mailboxPolicy)
    {
        if (!base.VisitRentionPolicy(mailboxPolicy))
        {
            return false;
        }
        // The tag link lists must match element by element in the same order.
        if (!TryFindOriginalObject(mailboxPolicy, out RetentionPolicy originalMailboxPolicy)
            || !AreStringCollectionsEqual(originalMailboxPolicy.RetentionPolicyTagLinks, mailboxPolicy.RetentionPolicyTagLinks))
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitSharingPolicy(SharingPolicy mailboxPolicy)
    {
        if (!base.VisitSharingPolicy(mailboxPolicy))
        {
            return false;
        }
        if (!TryFindOriginalObject(mailboxPolicy, out SharingPolicy originalMailboxPolicy)
            || originalMailboxPolicy.Enabled != mailboxPolicy.Enabled
            || !AreStringCollectionsEqual(originalMailboxPolicy.Domains, mailboxPolicy.Domains))
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitUMMailboxPolicy(UMMailboxPolicy mailboxPolicy)
    {
        if (!base.VisitUMMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        if (!TryFindOriginalObject(mailboxPolicy, out UMMailboxPolicy originalMailboxPolicy)
            || originalMailboxPolicy.MinPinLength != mailboxPolicy.MinPinLength)
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitMailboxPolicy(MailboxPolicy mailboxPolicy)
    {
        if (!base.VisitMailboxPolicy(mailboxPolicy))
        {
            return false;
        }
        if (!TryFindOriginalObject(mailboxPolicy, out MailboxPolicy originalMailboxPolicy)
            || originalMailboxPolicy.IsDefaultPolicy != mailboxPolicy.IsDefaultPolicy)
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitUMDialPlan(UMDialPlan umDialPlan)
    {
        if (!base.VisitUMDialPlan(umDialPlan))
        {
            return false;
        }
        // PhoneContext is compared case-sensitively, unlike the server strings below.
        if (!TryFindOriginalObject(umDialPlan, out UMDialPlan originalUMDialPlan)
            || originalUMDialPlan.NumberOfDigitsInExtension != umDialPlan.NumberOfDigitsInExtension
            || !StringComparer.Ordinal.Equals(originalUMDialPlan.PhoneContext, umDialPlan.PhoneContext)
            || originalUMDialPlan.UriType != umDialPlan.UriType
            || originalUMDialPlan.VoIPSecurity != umDialPlan.VoIPSecurity)
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitServer(ExchangeServer server)
    {
        if (!base.VisitServer(server))
        {
            return false;
        }

        // ExactVersion must compare as equal, while Fqdn, LegacyExchangeDN and
        // ResponsibleMtaServer ignore case, so only a change in letter case does not count as a
        // difference.
        if (!TryFindOriginalObject(server, out ExchangeServer originalServer)
            || server.ExactVersion.CompareTo(originalServer.ExactVersion) != 0
            || !object.Equals(server.SiteDN, originalServer.SiteDN)
            || !StringComparer.OrdinalIgnoreCase.Equals(server.Fqdn, originalServer.Fqdn)
            || !StringComparer.OrdinalIgnoreCase.Equals(server.LegacyExchangeDN, originalServer.LegacyExchangeDN)
            || !StringComparer.OrdinalIgnoreCase.Equals(server.ResponsibleMtaServer, originalServer.ResponsibleMtaServer)
            || server.Roles != originalServer.Roles
            || server.IsFrontendServer != originalServer.IsFrontendServer)
        {
            isModified = true;
            return false;
        }
        return true;
    }

    protected override bool VisitMailboxDatabase(ExchangeMailboxDatabase mailboxDatabase)
    {
        if (!base.VisitMailboxDatabase(mailboxDatabase))
        {
            return false;
        }

        // The static object.Equals treats two null quotas as equal and a null against a set quota
        // as different.
        if (!TryFindOriginalObject(mailboxDatabase, out ExchangeMailboxDatabase originalMailboxDatabase)
            || !object.Equals(mailboxDatabase.IssueWarningQuota, originalMailboxDatabase.IssueWarningQuota)
            || !object.Equals(mailboxDatabase.ProhibitSendQuota, originalMailboxDatabase.ProhibitSendQuota)
            || !object.Equals(mailboxDatabase.ProhibitSendReceiveQuota, originalMailboxDatabase.ProhibitSendReceiveQuota))
        {
            isModified = true;
            return false;
        }

        return true;
    }

    protected override bool VisitObject(ExchangeConfigurationObject configurationObject)
    {
        // Shared check applied by DN lookup: the reference object must exist and keep the same
        // ObjectGuid, so a deleted and recreated object with the same DN is still seen as changed.
        if (!TryFindOriginalObject(configurationObject, out ExchangeConfigurationObject originalObj)
            || originalObj.ObjectGuid != configurationObject.ObjectGuid)
        {
            isModified = true;
            return false;
        }
        if(!StringComparer.Ordinal.Equals(originalObj.Description, configurationObject.Description))
        {
            isModified = true;
            return false;
        }
        // Only objects that fully matched are counted; this total feeds the size comparison in
        // VisitOrganization.
        totalObjectsCount++;
        return true;
    }

    public bool IsModified => isModified;

    //⌬
    // Internals
    //⌬

    private bool TryFindOriginalObject<T>(T originalObj, out T result) where T:ExchangeConfigurationObject
    {
        // The argument is the object from the tree being visited; its DN is looked up in the
        // reference map.
        ExchangeConfigurationObject origObj;
        if (!originalObjectsMap.TryGetValue(originalObj.DN, out origObj))
        {
            result = default;
            return false;
        }
        // A reference object of a different type under the same DN gives a null result and false,
        // so the caller treats it as modified.
        result = origObj as T;
        if (result == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only ever set to true, never reset, so a single difference anywhere makes the result stick.
    /// </summary>
    private bool isModified;
    private int totalObjectsCount;
    private readonly Dictionary<DN, ExchangeConfigurationObject> originalObjectsMap = new();

    private static bool AreStringCollectionsEqual(ReadOnlyCollection<string> x, ReadOnlyCollection<string> y)
    {
        // Order-sensitive ordinal comparison: ["a","b"] vs ["b","a"] fails at index 0, and ["a"]
        // vs ["A"] also differs.
        if (x.Count != y.Count)
        {
            return false;
        }
        for (int i = 0; i < x.Count; i++)
        {
            if (!StringComparer.Ordinal.Equals(x[i], y[i]))
            {
                return false;
            }
        }
        return true;
    }
}
