/*
 * Separates executor identity from executor parameters: a parameter object produces an id, and ids
 * compare by exact concrete type plus whatever each subclass decides in Equals and
 * GetHashCodeCore. Equal ids therefore behave consistently as dictionary keys.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;

    internal abstract class PSCommandExecutorId
    {
        public abstract Guid OrganizationId { get; }

        protected abstract bool Equals(PSCommandExecutorId other);

        protected abstract int GetHashCodeCore();

        public sealed override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring the exact same type means the typed Equals never compares two different
            // subclasses.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((PSCommandExecutorId) obj);
        }

        public sealed override int GetHashCode()
        {
            // Mixing in the type's hash keeps ids of different subclasses whose core hashes match
            // from producing the same code.
            return (GetType().GetHashCode()*397) ^ GetHashCodeCore();
        }
    }

    internal abstract class PSCommandExecutorParams
    {
        public abstract PSCommandExecutorId CreateExecutorId();
    }
}
