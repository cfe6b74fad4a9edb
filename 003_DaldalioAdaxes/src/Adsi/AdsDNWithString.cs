/*
 * Wraps an LDAP DN-with-string value behind the COM-visible IADsDNWithString interface. Every
 * constructor ends with one inner value, either built from parts, parsed from a single string or
 * taken as given, and the DNString and StringValue properties read and write that value's DN and
 * Data directly. Equality and hashing go through AdsDNWithStringEqualityComparer, so the DN part
 * is matched ignoring case and the string part exactly.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using LdapAdsDNWithString = Daldalio.Adaxes.Ldap.DNWithString;


namespace Daldalio.Adaxes.Adsi
{
	[Guid("665A7EF3-0C4C-4d81-9E62-F5B1254D2862")]
	[ComVisible(true)]
	[Serializable]
	public class AdsDNWithString : IADsDNWithString
	{
		/// <summary>
		/// Set by every constructor and never reassigned afterwards, so each member below can use
		/// it without a null check.
		/// </summary>
		private LdapAdsDNWithString inner;



		public AdsDNWithString()
			: this(string.Empty, string.Empty)
		{
		}



		public AdsDNWithString(IADsDNWithString dnWithString)
		{
			if (dnWithString == null)
			{
				throw new ArgumentNullException("dnWithString");
			}

			// Only the two values are taken from the source object, so this wrapper does not keep
			// a reference to it.
			this.inner = new LdapAdsDNWithString(dnWithString.DNString, dnWithString.StringValue);
		}



		internal AdsDNWithString(string dnWithString)
		{
			this.inner = new LdapAdsDNWithString(dnWithString);
		}



		internal AdsDNWithString(string dnString, string stringValue)
		{
			this.inner = new LdapAdsDNWithString(dnString, stringValue);
		}



		internal AdsDNWithString(LdapAdsDNWithString inner)
		{
			if (inner == null)
			{
				throw new ArgumentNullException("inner");
			}

			this.inner = inner;
		}



		#region IADsDNWithString Members

		public string DNString
		{
			get
			{
				return this.inner.DN;
			}
			set
			{
				this.inner.DN = value;
			}
		}



		public string StringValue
		{
			get
			{
				return this.inner.Data;
			}
			set
			{
				this.inner.Data = value;
			}
		}

		#endregion IADsDNWithString Members



		#region Methods

		/// <summary>
		/// Returns the same instance, not a copy, so changes made through it show up in DNString
		/// and StringValue here.
		/// </summary>
		internal LdapAdsDNWithString Inner
		{
			get
			{
				return this.inner;
			}
		}



		public override string ToString()
		{
			return this.inner.ToString();
		}



		#region Overridden methods

		public override bool Equals(object obj)
		{
			// Only another AdsDNWithString can be equal here; any other IADsDNWithString
			// implementation gives false even with matching values.
			AdsDNWithString dnWithString = obj as AdsDNWithString;
			if (dnWithString == null)
			{
				return false;
			}

			return AdsDNWithStringEqualityComparer.Instance.Equals(this, dnWithString);
		}



		public override int GetHashCode()
		{
			return AdsDNWithStringEqualityComparer.Instance.GetHashCode(this);
		}

		#endregion Overridden methods

		#endregion Methods
	}
}
