/*
 * Counts failed sign-in attempts per login key and, separately, per client host address, using two
 * injected counters. Each attempt yields one or two keys: the user name, plus a SHA-256 hex digest
 * of the password when the user name is non-empty. IncrementCounter bumps every key and the host
 * address, ResetCounter removes only the login keys, and GetAttemptCount reports the highest count
 * among the keys. Because the password key ignores the user name, its count rises whether attempts
 * repeat one user name or one password across many user names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public sealed class BruteForceProtectionAttemptsCounter : IBruteForceProtectionAttemptsCounter
    {
        /// <summary>
        /// Keyed by user name or by password digest; a digest key is shared by every user name
        /// tried with that same password.
        /// </summary>
        private readonly IInvalidLoginAttemptsCounter invalidLoginAttempts;
        private readonly IHostAddressesCounter hostAddresses;


        public BruteForceProtectionAttemptsCounter(
            IInvalidLoginAttemptsCounter invalidLoginAttempts, IHostAddressesCounter hostAddresses)
        {
            if (invalidLoginAttempts == null)
            {
                throw new ArgumentNullException("invalidLoginAttempts");
            }

            if (hostAddresses == null)
            {
                throw new ArgumentNullException("hostAddresses");
            }

            this.invalidLoginAttempts = invalidLoginAttempts;
            this.hostAddresses = hostAddresses;
        }


        /// <summary>
        /// Number of distinct login keys tracked, not a number of attempts; host addresses are not
        /// included.
        /// </summary>
        public int AttemptKeysCount => invalidLoginAttempts.Count;


        public void IncrementCounter(AuthenticationParameters authenticationParameters, string hostAddress)
        {
            if (authenticationParameters == null)
            {
                throw new ArgumentNullException("authenticationParameters");
            }

            IList<string> protectionKeys = GetProtectionKeys(authenticationParameters);
            foreach (string key in protectionKeys)
            {
                invalidLoginAttempts.Increment(key);
            }

            // The host address is counted once per call, however many login keys were produced.
            hostAddresses.Increment(hostAddress);
        }


        /// <summary>
        /// Host address counts are left untouched, so this clears only the user name and password
        /// keys.
        /// </summary>
        public void ResetCounter(AuthenticationParameters authenticationParameters)
        {
            if (authenticationParameters == null)
            {
                throw new ArgumentNullException("authenticationParameters");
            }

            IList<string> protectionKeys = GetProtectionKeys(authenticationParameters);
            foreach (string key in protectionKeys)
            {
                invalidLoginAttempts.Remove(key);
            }
        }


        public int GetAttemptCount(AuthenticationParameters authenticationParameters)
        {
            if (authenticationParameters == null)
            {
                throw new ArgumentNullException("authenticationParameters");
            }

            IList<string> protectionKeys = GetProtectionKeys(authenticationParameters);
            int attemptsCount = 0;
            foreach (string key in protectionKeys)
            {
                int count = invalidLoginAttempts.GetCount(key);
                // Maximum, not sum: with the user name key at 3 and the password digest key at 5,
                // the result is 5.
                if (count > attemptsCount)
                {
                    attemptsCount = count;
                }
            }

            return attemptsCount;
        }


        public string[] GetTopAttemptAddresses(int count)
        {
            // Highest counts come first; a count of zero or less gives an empty array because Take
            // yields nothing.
            return hostAddresses.GetItems()
                .OrderByDescending(pair => pair.Value)
                .Select(pair => pair.Key)
                .Take(count)
                .ToArray();
        }


        private static IList<string> GetProtectionKeys(AuthenticationParameters authenticationParameters)
        {
            var protectionKeys = new List<string>(1);
            // The user name is always a key, even when it is null or empty.
            protectionKeys.Add(authenticationParameters.Username);
            if (!string.IsNullOrEmpty(authenticationParameters.Username))
            {
                // Only the digest becomes a key; Encoding.UTF8.GetBytes throws on a null string,
                // so a password is required whenever a user name is given.
                protectionKeys.Add(CalculateHash(authenticationParameters.Password));
            }

            return protectionKeys.AsReadOnly();
        }


        private static string CalculateHash(string input)
        {
            var sb = new StringBuilder();
            using (SHA256 hash = SHA256.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                foreach (byte b in hash.ComputeHash(inputBytes))
                {
                    // Each of the 32 digest bytes becomes two uppercase hex digits, giving a
                    // 64-character key that is the same under any culture.
                    sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
            }

            return sb.ToString();
        }
    }
}
