/*
 * Pairs a property name with its display name as a value type. Equality ignores case in the name
 * but not in the display name, and the constructor requires both to be non-empty.
 */
using System;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	public struct PropertyDisplayInfo
	{
		private string propertyName;
		private string propertyDisplayName;

		public PropertyDisplayInfo(string propertyName, string propertyDisplayName)
		{
			Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(propertyDisplayName, "propertyDisplayName");

			this.propertyName = propertyName;
			this.propertyDisplayName = propertyDisplayName;
		}

		public override bool Equals(Object obj)
		{
			if (obj == null)
				return false;
			// Only an exact PropertyDisplayInfo can match; boxed values of any other type return
			// false.
			if (obj.GetType() != typeof(PropertyDisplayInfo))
				return false;

			return Equals((PropertyDisplayInfo)obj);
		}

		public override int GetHashCode()
		{
			int hash = -34198408;
			// The null checks cover default instances, whose fields are null. The hashers match
			// the comparers in Equals, so "Mail" and "mail" with the same display name hash
			// equally.
			if (propertyName != null)
				hash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(propertyName);
			if (propertyDisplayName != null)
				hash ^= StringComparer.Ordinal.GetHashCode(propertyDisplayName);
			return hash;
		}

		public string PropertyName
		{
			get { return propertyName; }
		}

		public string PropertyDisplayName
		{
			get { return propertyDisplayName; }
		}


		public bool Equals(PropertyDisplayInfo anotherObj)
		{
			return
				StringComparer.OrdinalIgnoreCase.Equals(this.propertyName, anotherObj.propertyName)
				&& StringComparer.Ordinal.Equals(this.propertyDisplayName, anotherObj.propertyDisplayName)
				;
		}

		public static bool operator ==(PropertyDisplayInfo first, PropertyDisplayInfo second)
		{
			return first.Equals(second);
		}

		public static bool operator !=(PropertyDisplayInfo first, PropertyDisplayInfo second)
		{
			return !first.Equals(second);
		}
	}
}
