/*
 * An access control entry for directory objects. It adds an optional extended right to Ace and
 * exposes the rights mask as ADS_RIGHTS_ENUM.
 */
#region Using directives

using System;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange.Security;

internal class ADAce : Ace
{
    private ADAceExtendedRight? extendedRight;

    public ADAce(AdmObjectReference user, ADS_RIGHTS_ENUM accessRights, bool deny, bool isInherited) :
        base(user, (int)accessRights, deny, isInherited)
    {
    }

    /// <summary>
    /// An entry created with an extended right always carries the control-access right as its mask.
    /// </summary>
    public ADAce(AdmObjectReference user, bool deny, bool isInherited, ADAceExtendedRight extendedRight)
        : this(user, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS, deny, isInherited)
    {
        this.extendedRight = extendedRight;
    }

    public ADS_RIGHTS_ENUM AccessRights
    {
        get { return (ADS_RIGHTS_ENUM)this.AccessRightsInternal; }
        set { this.AccessRightsInternal = (int)value; }
    }

    public ADAceExtendedRight? ExtendedRight
    {
        get { return this.extendedRight; }
        set { this.extendedRight = value; }
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The base fields are compared first, then the nullable extended right. Two entries with
        // no extended right count as equal.
        if (!base.Equals(obj))
        {
            return false;
        }

        if (obj is not ADAce other)
        {
            return false;
        }

        return Equals(other.extendedRight, this.extendedRight);
    }

    public override int GetHashCode()
    {
        // Adds the extended right, or 0 when it is absent, to the base hash, so entries that are
        // equal hash alike.
        return (base.GetHashCode() * 397) ^ (this.extendedRight.HasValue ? this.extendedRight.Value.GetHashCode() : 0);
    }
}
