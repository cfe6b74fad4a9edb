/*
 * Immutable policy reference, a path and a name, attached to report records. Equality and hashing
 * treat both strings case-insensitively, so equal pairs hash alike.
 */
using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [Serializable]
    class PssReportPolicyInfo
    {
        string path;
        string name;

        public PssReportPolicyInfo(string path, string name)
        {
            this.path = path;
            this.name = name;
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

            PssReportPolicyInfo other = obj as PssReportPolicyInfo;

            if (other == null)
            {
                return false;
            }

            // Both fields must match ignoring case; null on both sides counts as equal.
            return StringComparer.OrdinalIgnoreCase.Equals(this.path, other.path) &&
                   StringComparer.OrdinalIgnoreCase.Equals(this.name, other.name);
        }

        public override int GetHashCode()
        {
            // XORs a fixed seed with both case-insensitive hashes. Both path and name must be
            // non-null, because the comparer's GetHashCode throws on null.
            return -703718724 ^
                   StringComparer.OrdinalIgnoreCase.GetHashCode(this.path) ^
                   StringComparer.OrdinalIgnoreCase.GetHashCode(this.name);
        }

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get { return name; }
        }
    }
}
