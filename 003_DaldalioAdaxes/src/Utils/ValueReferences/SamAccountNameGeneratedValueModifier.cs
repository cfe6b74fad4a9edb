using System;
using System.Collections.Generic;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Transforms a string value to be a correct "sAMAccountName" attribute value. If the value is not a <see cref="String"/>,
	/// returns the value without modifying it.
	/// </summary>
	public class SamAccountNameGeneratedValueModifier : IGeneratedValueModifier
	{
        /// <summary>
        /// These characters are always dropped, whatever the object class.
        /// </summary>
        private static readonly HashSet<char> invalidChars = new HashSet<char>()
            { '/', '\\', '[', ']', ':', ';', '|', '=', ',', '+', '*', '?', '<', '>', '\"' };

        private readonly string objectClass;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="objectClass">The object class.</param>
		public SamAccountNameGeneratedValueModifier(string objectClass)
		{
			this.objectClass = objectClass;
		}

		#region IGeneratedValueModifier Members

		/// <summary>
		/// Modifies the <paramref name="value"/>.
		/// </summary>
		/// <param name="value">Value to modify. If not a <see cref="String"/>, returns <paramref name="value"/> without modifying it.</param>
		/// <returns>The modified value.</returns>
		public object Modify(object value)
		{
			string accountName = value as string;
			if (accountName == null)
			{
				return value;
			}
            accountName = accountName.Trim();

            // For the "group" object class, '@' is kept. For any other class, or a null class, it
            // is dropped.
            bool applyAllowedChars = StringComparer.OrdinalIgnoreCase.Equals(this.objectClass, "group");    // for AD Groups according to this http://msdn.microsoft.com/en-us/library/ee692212.aspx

            StringBuilder sb = new StringBuilder(accountName.Length);

            foreach (char ch in accountName)
            {
                if (invalidChars.Contains(ch) || (!applyAllowedChars && (ch == '@')))
                    continue;

                sb.Append(ch);
            }

            // Trailing dots are removed after filtering, so dots that end up at the end once
            // characters are dropped are removed too. For example, "a.b.?" becomes "a.b".
            while (sb.Length > 0 && sb[sb.Length - 1] == '.')
            {
                sb.Length--;
            }

            // Input that filters down to nothing returns null instead of an empty string.
            if (sb.Length == 0)
            {
                return null;
            }

			return sb.ToString();
		}
		#endregion
	}
}
