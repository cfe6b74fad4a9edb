/*
 * Immutable value holding a daylight-saving delta and its start and end transition times, compared
 * by value. Two instances are equal when the delta and both transitions are equal, and the hash
 * mixes the same three parts so that equal instances hash alike.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public sealed class ClientTimeZoneDaylightInfo
    {
        private int delta;

        private ClientTimeZoneDaylightTransitionTime start;

        private ClientTimeZoneDaylightTransitionTime end;

        public ClientTimeZoneDaylightInfo(
            int delta, ClientTimeZoneDaylightTransitionTime start, ClientTimeZoneDaylightTransitionTime end)
        {
            // Both transitions are required because Equals and GetHashCode call them without null
            // checks.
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

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // The class is sealed, so this type test admits no subclass and the private Equals can
            // compare fields directly.
            if (!(obj is ClientTimeZoneDaylightInfo))
            {
                return false;
            }

            return Equals((ClientTimeZoneDaylightInfo) obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before each XOR keeps the order of the parts significant, so
            // swapping start and end usually changes the hash.
            return (delta * 397 ^ start.GetHashCode()) * 397 ^ end.GetHashCode();
        }

        public int Delta
        {
            get { return delta; }
        }

        public ClientTimeZoneDaylightTransitionTime Start
        {
            get { return start; }
        }

        public ClientTimeZoneDaylightTransitionTime End
        {
            get { return end; }
        }

        private bool Equals(ClientTimeZoneDaylightInfo other)
        {
            return delta == other.delta && start.Equals(other.start) && end.Equals(other.end);
        }
    }
}
