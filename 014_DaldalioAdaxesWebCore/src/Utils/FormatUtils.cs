/*
 * Turns a directory object into a display string. For a DN, it returns the value of the leaf RDN,
 * optionally followed by the parent path in parentheses. Any non-DN key falls back to its own
 * string form.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using LdapDN = Daldalio.Adaxes.Ldap.DN;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// An implementation of the <see cref="IFormatUtils"/> interface.
	/// </summary>
	[ServiceRegistration(typeof(IFormatUtils))]
	[ServiceRegistration(typeof(IDisplayNameUtils))]
	public class FormatUtils : IFormatUtils, IDisplayNameUtils
	{
		/// <summary>
		/// <see cref="IFormatUtils.ToDisplayString(Ldap.DN, bool)"/>.
		/// </summary>
		public string ToDisplayString(LdapDN objectDN, bool includeParentPath)
		{
			if (objectDN == null)
			{
				throw new ArgumentNullException(nameof(objectDN));
			}

			var objectName = objectDN.Leaf.Value;

			if (!includeParentPath)
			{
				return objectName;
			}

			// A DN with a single RDN, or one whose leaf type is dc (compared ignoring case), gets
			// no parent suffix even when includeParentPath is true.
			if (objectDN.Rdns.Count == 1 || StringComparer.OrdinalIgnoreCase.Equals(objectDN.Leaf.Type, "dc"))
			{
				return objectName;
			}

			// In all other cases the parent DN goes to CanonicalNameBuilder with false, and the
			// result is wrapped in parentheses after the leaf value.
			return objectName + " (" + CanonicalNameBuilder.BuildObjectName(objectDN.Parent, false) + ")";
		}

		/// <summary>
		/// <see cref="IFormatUtils.ToDisplayString"/>.
		/// </summary>
		public string ToDisplayString(DirectoryObjectKey objectKey, bool includeParentPath)
		{
			if (objectKey == null)
			{
				throw new ArgumentNullException(nameof(objectKey));
			}

			// Only DN-based keys can be split into leaf and parent. Any other key type returns its
			// ToString result, whatever includeParentPath is.
			if (!(objectKey is DNDirectoryObjectKey dnObjectKey))
			{
				return objectKey.ToString();
			}

			return ToDisplayString(dnObjectKey.GetDN(), includeParentPath);
		}
	}
}
