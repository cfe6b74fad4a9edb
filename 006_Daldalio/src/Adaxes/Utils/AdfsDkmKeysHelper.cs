/*
 * Tests whether a DN lies below the "Program Data", "Microsoft", "ADFS" container chain that sits
 * directly under the domain root. The trailing run of dc components counts as the root, and the
 * next three RDN values, read toward the leaf, must match the chain ignoring case. The RDN types
 * of those three components are not checked.
 */
using System;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils
{
    internal class AdfsDkmKeysHelper
    {
        private static readonly string[] containerPath = new string[] { "Program Data", "Microsoft", "ADFS" };

        public const int KeySize = 32;

        public static bool IsUnderAdfsDkmContainer(DN objectDN)
        {
            int dcPartSize = 0;
            for (int i = objectDN.Rdns.Count - 1; i >= 0; i--)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals(objectDN.Rdns[i].Type, "dc"))
                {
                    break;
                }
                dcPartSize++;
            }

            // A DN with no trailing dc components has no root to measure from and is rejected.
            if (dcPartSize == 0)
            {
                return false;
            }

            // The strict comparison requires at least one component below ADFS.
            // "CN=k,CN=ADFS,CN=Microsoft,CN=Program Data,DC=corp,DC=com" has 6 RDNs and 2 dc
            // components, so 6 > 5 passes and the loop compares indices 3, 2 and 1; the ADFS
            // container itself, with 5 RDNs, is rejected.
            if (objectDN.Rdns.Count <= dcPartSize + containerPath.Length)
            {
                return false;
            }

            bool underAdfsDkmContainer = true;
            for (int i = 0; i < containerPath.Length; i++)
            {
                int rndIndex = objectDN.Rdns.Count - dcPartSize - i - 1;
                if (!StringComparer.OrdinalIgnoreCase.Equals(containerPath[i], objectDN.Rdns[rndIndex].Value))
                {
                    underAdfsDkmContainer = false;
                    break;
                }
            }
            return underAdfsDkmContainer;
        }
    }
}
