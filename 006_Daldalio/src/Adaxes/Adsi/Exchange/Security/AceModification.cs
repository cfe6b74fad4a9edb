/*
 * Pairs an Ace with the kind of change to make with it, and compares pairs by value.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Security;

internal class AceModification
{
    private readonly Ace ace;
    private readonly AceModificationType modificationType;

    public AceModification(Ace ace, AceModificationType modificationType)
    {
        this.ace = ace;
        this.modificationType = modificationType;
    }

    public Ace Ace => this.ace;

    public AceModificationType ModificationType => this.modificationType;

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

        // The runtime type must be exactly AceModification, so instances of a derived type never
        // compare equal.
        if (obj.GetType() != typeof(AceModification))
        {
            return false;
        }

        return Equals((AceModification)obj);
    }

    public override int GetHashCode()
    {
        // Matches Equals: the same Ace hash and modification type always give the same value.
        return (this.ace.GetHashCode() * 397) ^ this.modificationType.GetHashCode();
    }

    public bool Equals(AceModification? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // The Ace is compared through its virtual Equals, so ADAce entries also compare their
        // extended right.
        return Equals(other.ace, this.ace) && other.modificationType == this.modificationType;
    }
}
