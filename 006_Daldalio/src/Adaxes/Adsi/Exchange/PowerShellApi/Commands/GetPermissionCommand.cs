/*
 * Base for commands that read permissions on an identity. It produces one of two results: the
 * owner, or a list of ACE sets built by the subclass. IsOwnerRequested chooses which one, both for
 * the Owner switch sent to the cmdlet and for how ProcessResult reads the output, so it must be
 * set before the command runs. Reading a result that ProcessResult has not filled throws
 * InvalidOperationException. In owner mode this includes ResultPermissions, and in list mode
 * ResultOwner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal abstract class GetPermissionCommand<T> : IdentityPowerShellCommand
    where T : AcePropertySet
{
    /// <summary>
    /// Chooses owner mode or ACE-list mode for both parameter building and result reading.
    /// </summary>
    bool isOwnerRequested;

    /// <summary>
    /// Null until ProcessResult runs in list mode, and the getter uses null to detect this.
    /// </summary>
    List<T> resultPermissions;

    /// <summary>
    /// Null until ProcessResult runs in owner mode.
    /// </summary>
    OwnerPropertySet resultOwner;

    string user;

    /// <summary>
    /// Called once per output object, so each ACE gets its own fresh set.
    /// </summary>
    protected abstract T CreateEmptyAcePropertySet();

    #region Parameters

    public bool IsOwnerRequested
    {
        get { return isOwnerRequested; }
        set { isOwnerRequested = value; }
    }

    public OwnerPropertySet ResultOwner
    {
        get
        {
            if (resultOwner == null)
            {
                throw new InvalidOperationException();
            }

            return resultOwner;
        }
    }

    public ReadOnlyCollection<T> ResultPermissions
    {
        get
        {
            if (resultPermissions == null)
            {
                throw new InvalidOperationException();
            }

            return resultPermissions.AsReadOnly();
        }
    }

    public string User
    {
        get { return user; }
        set { user = value; }
    }
    #endregion Parameters

    #region GetIdentityPowerShellCommand members

    /// <summary>
    /// Fills exactly one of the two result fields, according to the mode, and leaves the other as
    /// it was.
    /// </summary>
    public override void ProcessResult(IList<PSObject> results)
    {
        if (isOwnerRequested)
        {
            resultOwner = new OwnerPropertySet();

            // Only the first object is loaded. With null or empty output the owner stays an empty,
            // unloaded set, not null, so ResultOwner does not throw.
            if (results?.Count > 0)
            {
                resultOwner.LoadFromPSObject(results[0]);
            }
        }
        else
        {
            // Created before the null check, so a null result still yields an empty list rather
            // than a throw from ResultPermissions.
            resultPermissions = [];

            if (results is null)
            {
                return;
            }

            // Output order is kept, with one ACE set per object; for example, three objects give
            // three entries.
            foreach (PSObject result in results)
            {
                T acePropertySet = CreateEmptyAcePropertySet();
                acePropertySet.LoadFromPSObject(result);

                resultPermissions.Add(acePropertySet);
            }
        }
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        base.AddPSCommandParameters(psCommand);

        // Owner is a switch without a value, while User is added only when it is non-empty.
        if (isOwnerRequested)
        {
            psCommand.AddParameter("Owner");
        }

        if (!string.IsNullOrEmpty(user))
        {
            psCommand.AddParameter("User", user);
        }
    }

    #endregion
}
