/*
 * Cleans a resolved value for an account name. It applies the base cleanup, removes every
 * character in a fixed invalid set and strips trailing periods. The at sign is also removed unless
 * the object class is group.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using Daldalio.Adaxes.Directory.Schema;

#endregion

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class SamAccountNameValueWithValueReferences : TrimSpacesPropertyValueWithSingleExpression
	{
		private readonly string objectClass;

		private static readonly HashSet<char> invalidChars =
				new HashSet<char> {
					'/',  // 0x2f
					'\\', // 0x5c
					'[',  // 0x5b
					']',  // 0x5d
					':',  // 0x3a
					';',  // 0x3b
					'|',  // 0x7c
					'=',  // 0x3d
					',',  // 0x2c
					'+',  // 0x2b
					'*',  // 0x2a
					'?',  // 0x3f
					'<',  // 0x3c
					'>',  // 0x3e
					'"'   // 0x22
				};

		public SamAccountNameValueWithValueReferences(string valueReferenceExpression, Syntax syntax, [NotNull] string objectClass)
			: base(valueReferenceExpression, syntax)
		{
			this.objectClass = objectClass;
		}

		protected override string RemoveInvalidChars(string str)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str");
			}

			str = base.RemoveInvalidChars(str);

			// The comparison ignores case, and a null objectClass counts as not a group, so '@' is
			// then removed.
			var isGroup = string.Equals(objectClass, "group", StringComparison.OrdinalIgnoreCase);

			var stb = new StringBuilder(str.Length);

			foreach (var ch in str)
			{
				if (invalidChars.Contains(ch)) continue;
				if (!isGroup && ch == '@') continue; // 0x40
				stb.Append(ch);
			}

			// Trailing periods are stripped after filtering, so "ab.|." first becomes "ab.." and
			// then "ab".
			while (stb.Length > 0 && stb[stb.Length - 1] == '.')
			{
				--stb.Length;
			}

			return stb.ToString();
		}
	}
}
