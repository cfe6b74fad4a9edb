/*
 * Wraps a raw path segment string and gives it back unchanged as its text, its child name and its
 * Token, so a segment that DNProviderPathParser could not read as a root or a DN still appears as
 * typed when tokens are joined into a path.
 */
using System;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Path segment that is neither a root nor a valid DN. It compares without regard to case, has
    /// no parent and never merges.
    /// </summary>
    internal class PlainPathToken : PathToken
    {
        private readonly string token;

        public PlainPathToken(string token)
        {
            this.token = token;
        }

        public override string ToString()
        {
            return this.token;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            PlainPathToken token = obj as PlainPathToken;
            if (token == null)
            {
                return false;
            }

            return StringComparer.OrdinalIgnoreCase.Equals(this.Token, token.Token);
        }

        public override int GetHashCode()
        {
            // Hashing uses the same case-insensitive comparer as Equals, so tokens "OU" and "ou"
            // land in the same bucket; a null token hashes to the constant alone.
            return -1970366943 ^ (this.Token == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Token));
        }

        public override bool Combine(PathToken anotherToken)
        {
            return false;
        }

        public override string GetChildPartName()
        {
            return this.ToString();
        }

        public override PathToken GetParentPart()
        {
            return null;
        }

        public string Token
        {
            get { return this.token; }
        }
    }
}
