/*
 * Abstract base for an access control entry. It holds the trustee, an allow/deny flag, an
 * inherited flag and a raw integer rights mask that subclasses expose under their own type.
 * Equality and hashing cover all four fields.
 */
#region Using directives

using System;
using System.Diagnostics;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;

#endregion Using directives

namespace Daldalio.Adaxes.Adsi.Exchange.Security;

[Serializable]
[DebuggerDisplay("{ToString(), nq}")]
internal abstract class Ace
{
    private AdmObjectReference user;
    private bool deny;
    /// <summary>
    /// Inheritance is fixed at construction, while the other fields can be changed through property
    /// setters.
    /// </summary>
    private readonly bool isInherited;
    private int accessRights;

    protected Ace(AdmObjectReference user, int accessRights, bool deny, bool isInherited)
    {
        this.user = user;
        this.accessRights = accessRights;
        this.deny = deny;
        this.isInherited = isInherited;
    }

    public AdmObjectReference User
    {
        get { return this.user; }
        set { this.user = value; }
    }

    public bool Deny
    {
        get { return this.deny; }
        set { this.deny = value; }
    }

    public bool IsInherited
    {
        get { return this.isInherited; }
    }

    protected int AccessRightsInternal
    {
        get { return this.accessRights; }
        set { this.accessRights = value; }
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

        // Any Ace subclass passes this check. ADAce adds its extended-right comparison after
        // calling this method.
        if (obj is not Ace other)
        {
            return false;
        }

        return
            Equals(other.user, this.user)
            && other.deny == this.deny
            && other.isInherited == this.isInherited
            && other.accessRights == this.accessRights;
    }

    /// <summary>
    /// Combines the four fields with multiply-by-397-and-xor, using 0 for a null user. The hash
    /// depends on settable fields, so changing an entry stored in a hashed collection changes its
    /// hash.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = this.user is not null ? this.user.GetHashCode() : 0;

        hashCode = (hashCode * 397) ^ this.deny.GetHashCode();
        hashCode = (hashCode * 397) ^ this.isInherited.GetHashCode();
        hashCode = (hashCode * 397) ^ this.accessRights;

        return hashCode;
    }
}
