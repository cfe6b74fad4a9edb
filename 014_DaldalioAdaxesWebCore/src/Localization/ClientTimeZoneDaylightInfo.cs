/*
 * Immutable value that pairs an integer delta with a start and an end transition time and compares
 * by value. The constructor rejects a null start or end, so the hash and equality code can use
 * both fields without null checks. Equals(object) first filters out null, the same reference and
 * other types, then hands over to the private typed Equals, which compares the delta and both
 * transitions.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Localization
{
    public sealed class ClientTimeZoneDaylightInfo
    {
        private readonly int delta;
        private readonly ClientTimeZoneDaylightTransitionTime start;
        private readonly ClientTimeZoneDaylightTransitionTime end;

        public ClientTimeZoneDaylightInfo(
            int delta,
            ClientTimeZoneDaylightTransitionTime start,
            ClientTimeZoneDaylightTransitionTime end)
        {
            // Start and end are checked here so they are never null; GetHashCode calls methods on
            // both of them.
            if (start == null)
            {
                throw new ArgumentNullException("start");
            }

            if (end == null)
            {
                throw new ArgumentNullException("end");
            }

            this.delta = delta;
            this.start = start;
            this.end = end;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only an exact ClientTimeZoneDaylightInfo reaches the typed comparison, so the cast
            // below cannot fail.
            if (obj.GetType() != typeof(ClientTimeZoneDaylightInfo))
            {
                return false;
            }

            return Equals((ClientTimeZoneDaylightInfo)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the delta with both transition hashes, so instances that are equal under
            // Equals always produce the same hash.
            return ((delta * 397) ^ start.GetHashCode()) * 397 ^ end.GetHashCode();
        }

        public int Delta
        {
            get { return this.delta; }
        }

        public ClientTimeZoneDaylightTransitionTime Start
        {
            get { return this.start; }
        }

        public ClientTimeZoneDaylightTransitionTime End
        {
            get { return this.end; }
        }

        private bool Equals(ClientTimeZoneDaylightInfo other)
        {
            // Transitions are compared through their own overridden Equals, so two distinct
            // instances with the same month and day count as equal.
            return this.delta == other.delta &&
                Equals(this.start, other.start) &&
                Equals(this.end, other.end);
        }
    }
}
