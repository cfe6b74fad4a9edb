/*
 * Builds random passwords from a length range and character sets, either given directly or taken
 * from configuration. The overloads without explicit lengths read the minimum length of a
 * directory password policy for an existing object, a new-user path or a given policy. GetSettings
 * merges that minimum into the configured settings, and the nested RandomPassword generator draws
 * the characters with a cryptographic random source. A failed policy lookup yields a minimum of
 * zero, which leaves the configured settings unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Random password generator
	/// </summary>
	internal static class PasswordGenerator
	{
        /// <summary>
        /// Explicit lengths skip GetSettings, so nothing falls back to defaults. A non-positive
        /// bound, or MinLength above MaxLength, makes RandomPassword throw ArgumentException.
        /// </summary>
        public static string Generate(
            int minLength, int maxLength,
            string upperLetters, string lowerLetters,
            string specialChars, string digits, string otherChars)
        {
            return RandomPassword.Generate(new PasswordGenerationSettings
                {
                    MinLength = minLength,
                    MaxLength = maxLength,
                    LowerChars = lowerLetters,
                    UpperChars = upperLetters,
                    NumericChars = digits,
                    SpecialChars = specialChars,
                    OtherChars = otherChars
                });
        }

        /// <summary>
        /// Only the minimum length of the object's policy is used; character sets and MaxLength
        /// still come from configuration. A null user or a failed lookup gives 0, so the configured
        /// settings apply as they are.
        /// </summary>
        public static string Generate(IAdmObject user)
        {
            return RandomPassword.Generate(GetSettings(GetPasswordPolicyMinPasswordLength(user)));
        }

        /// <summary>
        /// The policy is read at the given path itself rather than at the domain root, because
        /// GetPasswordPolicyInfoForNewUser passes usePathAsIs as true.
        /// </summary>
        public static string GenerateForNewUser(AdsPath userAdsPath)
        {
            return RandomPassword.Generate(GetSettings(GetPasswordPolicyMinPasswordLength(userAdsPath)));
        }

        /// <summary>
        /// Generates a random password using the given policy <b>only</b>.
        /// </summary>
        public static string Generate(PasswordPolicyInfo policy)
        {
            // Only MinPasswordLength is taken from the policy; the character sets and the upper
            // bound still come from the configured settings.
            return RandomPassword.Generate(GetSettings(policy.MinPasswordLength));
        }


        /// <summary>
        /// Example: configured 8 to 12 with minLen 14 gives a clone set to 14 to 14, and minLen 10
        /// gives a clone set to 10 to 12. With minLen 0 the configured object itself is returned.
        /// Changes are made only on clones, never on the object read from the parameter cache.
        /// </summary>
        internal static PasswordGenerationSettings GetSettings(int minLen)
        {
            var settings = (PasswordGenerationSettings)ConfigurationParameterCache.Instance.
                GetParameter("Adsi.PasswordGenerationSettings");

            if (minLen > settings.MinLength)
            {
                settings = settings.Clone();
                settings.MinLength = minLen;
                // MaxLength is raised when needed, so a policy minimum above it does not trip the
                // range check below.
                settings.MaxLength = Math.Max(settings.MinLength, settings.MaxLength);
            }

            // This catches bad configured values, such as MinLength 0, or MinLength 20 with
            // MaxLength 10 when no higher policy minimum applied.
            if (settings.MinLength <= 0 || settings.MaxLength <= 0 ||
                settings.MinLength > settings.MaxLength)
            {
                Logger.Log(1011, (LogMessageOptions)null, (object)null);

                // invalid password length settings, restore defaults
                settings = settings.Clone();
                // Only the two length bounds come from the defaults; the configured character sets
                // are kept.
                var defaults = Adaxes.Models.Utils.PasswordGenerationSettingsDto.CreateDefault();
                settings.MinLength = defaults.MinLength;
                settings.MaxLength = defaults.MaxLength;
            }

            return settings;
        }

        /// <summary>
        /// A null policy is turned into an exception so it takes the same path as a failed lookup:
        /// it is logged with the object's name and mapped to 0.
        /// </summary>
        private static int GetPasswordPolicyMinPasswordLength(IAdmObject user)
        {
            if (user == null)
            {
                return 0;
            }

            PasswordPolicyInfo policyInfo;
            try
            {
                policyInfo = PasswordPolicyHelper.GetPasswordPolicyInfo(user);
                if (policyInfo == null)
                {
                    throw new InvalidOperationException();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(1114,
                    ObjectNameHelper.GetObjectNameForErrorMessage((IADs)user),
                    new LogMessageOptions { Exception = ex });
                return 0;
            }
            return policyInfo.MinPasswordLength;
        }

        /// <summary>
        /// Same fallback as the overload above, but the log entry carries the AdsPath itself rather
        /// than an object name.
        /// </summary>
        private static int GetPasswordPolicyMinPasswordLength(AdsPath userAdsPath)
        {
            if (userAdsPath == null)
            {
                return 0;
            }

            PasswordPolicyInfo policyInfo;
            try
            {
                policyInfo = PasswordPolicyHelper.GetPasswordPolicyInfoForNewUser(userAdsPath);
                if (policyInfo == null)
                {
                    throw new InvalidOperationException();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(1114,
                    userAdsPath,
                    new LogMessageOptions { Exception = ex });
                return 0;
            }
            return policyInfo.MinPasswordLength;
        }


        /// <summary>
        /// Random password generator
        /// </summary>
        private static class RandomPassword
        {
            /// <summary>
            /// Generates a random password.
            /// </summary>
            /// <param name="settings">Password generation settings</param>
            ///
            /// <returns>
            /// The password consisting of given characters.
            /// The password length may be any number from specified range.
            /// </returns>
            public static string Generate(
                PasswordGenerationSettings settings)
            {
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }

                if (settings.MinLength <= 0 || settings.MaxLength <= 0 ||
                    settings.MinLength > settings.MaxLength)
                {
                    throw new ArgumentException(Resources.Strings.IncorrectGeneratePasswordParam);
                }


                // Each non-empty set becomes its own char array copy, so the swaps below never
                // touch the settings strings.
                List<char[]> strings = new List<char[]>();
                if (!string.IsNullOrEmpty(settings.LowerChars))
                {
                    strings.Add(settings.LowerChars.ToCharArray());
                }
                if (!string.IsNullOrEmpty(settings.UpperChars))
                {
                    strings.Add(settings.UpperChars.ToCharArray());
                }
                if (!string.IsNullOrEmpty(settings.NumericChars))
                {
                    strings.Add(settings.NumericChars.ToCharArray());
                }
                if (!string.IsNullOrEmpty(settings.SpecialChars))
                {
                    strings.Add(settings.SpecialChars.ToCharArray());
                }
                if (!string.IsNullOrEmpty(settings.OtherChars))
                {
                    strings.Add(settings.OtherChars.ToCharArray());
                }
                // With no characters to draw from, an empty string is returned even though
                // MinLength is positive.
                if (strings.Count == 0)
                {
                    return string.Empty;
                }

                // converting to array
                char[][] buffers = strings.ToArray();

                // remained[i] is the number of not yet used chars in buffers[i]
                int[] remained = new int[buffers.Length];
                for (int i = 0; i < remained.Length; i++)
                {
                    remained[i] = buffers[i].Length;
                }

                // available buffers to select char from
                int[] availableBuffers = new int[buffers.Length];
                for (int i = 0; i < availableBuffers.Length; i++)
                {
                    availableBuffers[i] = i;
                }

                // desired password length
                char[] password;
                // GetInt32 excludes its upper bound, so MaxLength + 1 makes the length uniform
                // over the inclusive range. For example, 8 to 10 gives 8, 9 or 10.
                if (settings.MinLength < settings.MaxLength)
                {
                    password = new char[RandomNumberGenerator.GetInt32(
                        settings.MinLength, settings.MaxLength + 1)];
                }
                else
                {
                    password = new char[settings.MinLength];
                }

                // the index of the last element in availableBuffers
                int lastAvailableBuffer = availableBuffers.Length - 1;
                // Characters are drawn in rounds, each taking one character from every set in
                // random order. With letters and digits and length 5, positions 0 and 1 hold one
                // of each, positions 2 and 3 hold one of each, and position 4 comes from either
                // set. Any password at least as long as the number of sets therefore holds every
                // set.
                for (int i = 0; i < password.Length; i++)
                {
                    // choosing a random buffer from available ones
                    int currentAvailableBuffer =
                        (lastAvailableBuffer == 0) ? 0 :
                        RandomNumberGenerator.GetInt32(0, lastAvailableBuffer + 1);
                    int currentBuffer = availableBuffers[currentAvailableBuffer];

                    // choosing a random char in current buffer
                    int bufferLast = remained[currentBuffer] - 1;
                    int charIndex = (bufferLast == 0) ? 0 : RandomNumberGenerator.GetInt32(0, bufferLast + 1);

                    // add the char to password
                    password[i] = buffers[currentBuffer][charIndex];

                    // remove the char from the buffer
                    if (bufferLast == 0)
                    {
                        // The last live character was just taken, so the whole set becomes live
                        // again in its current shuffled order.
                        remained[currentBuffer] = buffers[currentBuffer].Length;
                    }
                    else
                    {
                        // The picked character is swapped past the end of the live part, so a set
                        // repeats no character until all of its characters are used. For example,
                        // picking 'a' from "ab" leaves "ba" with one live slot, so the next pick
                        // from that set is 'b'.
                        if (bufferLast != charIndex)
                        {
                            char tmp = buffers[currentBuffer][bufferLast];
                            buffers[currentBuffer][bufferLast] = buffers[currentBuffer][charIndex];
                            buffers[currentBuffer][charIndex] = tmp;
                        }
                        remained[currentBuffer]--;
                    }

                    // remove the used buffer until all the other ones are used
                    if (lastAvailableBuffer == 0)
                    {
                        // The last open set was just used, so the round ends and every set becomes
                        // available again.
                        lastAvailableBuffer = availableBuffers.Length - 1;
                    }
                    else
                    {
                        // Same swap-and-shrink as for characters, applied to the indices of the
                        // sets still open in this round.
                        if (lastAvailableBuffer != currentAvailableBuffer)
                        {
                            int tmp = availableBuffers[lastAvailableBuffer];
                            availableBuffers[lastAvailableBuffer] = availableBuffers[currentAvailableBuffer];
                            availableBuffers[currentAvailableBuffer] = tmp;
                        }
                        lastAvailableBuffer--;
                    }
                }

                return new string(password);
            }
        }
	}
}
