/*
 * Defines the base type for Microsoft 365 tenant credentials and stores them through
 * TenantCredentialManager as a NetworkCredential. On save, the Domain field carries the credential
 * type's integer. Load reads that field back to pick the subclass factory, and an empty Domain
 * means username/password. Equality and hashing combine the credential type with a
 * subclass-specific part. The protected SecureString helpers let subclasses compare and hash
 * secrets by reading UTF-16 code units from temporary unmanaged copies, which are zeroed and freed
 * afterwards.
 */
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal abstract class M365TenantCredential : IEquatable<M365TenantCredential>
{
	public abstract ADM_M365TENANT_CREDTYPE_ENUM CredentialType { get; }

	public abstract string PrincipalName { get; }

	public abstract string PrincipalId { get; }

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		M365TenantCredential? other = obj as M365TenantCredential;
		if (other == null)
		{
			return false;
		}

		return Equals(other);
	}

	public abstract bool Equals(M365TenantCredential other);

	public override int GetHashCode()
	{
		// The type hash is multiplied by 397 before the XOR, because multiplication binds tighter.
		// This keeps credentials of different types apart even when their core hashes are equal.
		return CredentialType.GetHashCode() * 397 ^ GetHashCodeCore();
	}

	public abstract string ExtractTenantId();

	public abstract M365TenantCredential Clone();

	public abstract IAdmM365TenantCredential ToAdmCredential();

	protected abstract int GetHashCodeCore();

	/// <summary>
	/// Returns null in three cases: no credential is stored, the Domain field has no leading
	/// digits, or the parsed number is not one of the two types handled by the switch.
	/// </summary>
	public static M365TenantCredential? Load(IAdmObject tenantObj)
	{
		NetworkCredential? networkCredential = TenantCredentialManager.Instance.GetCredential(tenantObj);
		if (networkCredential == null)
		{
			return null;
		}

		ADM_M365TENANT_CREDTYPE_ENUM credType;

		if (!string.IsNullOrEmpty(networkCredential.Domain))
		{
			// CropNonDigitCharactersFromEnd
			string type = networkCredential.Domain ?? string.Empty;
			// Keeps only the leading digits. At the first non-digit the string is cut to that
			// index, which also ends the loop. For example, "2x" becomes "2", while "x2" becomes
			// "" and then fails TryParse.
			for (int i = 0; i < type.Length; i++)
			{
				if (!char.IsDigit(type[i]))
				{
					type = type.Substring(0, i);
				}
			}
			if (! int.TryParse(type,
					NumberStyles.Integer,
					CultureInfo.InvariantCulture,
					out int value))
			{
				return null;
			}
			credType = (ADM_M365TENANT_CREDTYPE_ENUM) value;
		}
		else
		{
			credType = ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD;
		}

		switch (credType)
		{
			case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD:
				return M365UsernamePwdTenantCredential.CreateFrom(networkCredential, tenantObj);
			case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_APPSECRET:
				return M365AppSecretTenantCredential.CreateFrom(networkCredential, tenantObj);
			default:
				return null;
		}
	}

	/// <summary>
	/// Writing the type's integer into Domain is what lets Load choose the right subclass later; an
	/// empty Domain would be read back as username/password.
	/// </summary>
	public virtual void SaveTo(IAdmObject tenantObj)
	{
		var networkCredential = ToNetworkCredentials();
		networkCredential.Domain = ((int) CredentialType).ToString(CultureInfo.InvariantCulture);
		TenantCredentialManager.Instance.SetCredential(tenantObj,  networkCredential);
	}

	protected static bool AreEqual(SecureString x, SecureString y)
	{
		if (x == null && y == null)
		{
			return true; // handling case of 2 strings which are null
		}
		if (x == null)
		{
			return false; // handling case of one null and one not
		}
		if (y == null)
		{
			return false; // handling case of one null and one not
		}
		// Lengths are compared before unmarshaling, so the loop below reads the same number of
		// bytes from both buffers.
		if (x.Length != y.Length)
		{
			return false; // handling case of unequal length strings
		}

		IntPtr xptr = IntPtr.Zero;
		IntPtr yptr = IntPtr.Zero;
		try
		{
			xptr = Marshal.SecureStringToGlobalAllocUnicode(x);
			yptr = Marshal.SecureStringToGlobalAllocUnicode(y);
			// Here i counts bytes, and each Int16 read is one UTF-16 code unit. For a 3-character
			// string, i takes the values 0, 2 and 4.
			for (int i = 0; i < 2 * x.Length; i += 2)
			{
				var xChar = Marshal.ReadInt16(xptr, i);
				var yChar = Marshal.ReadInt16(yptr, i);
				if (xChar != yChar)
				{
					return false; // handling case of chars not matching
				}
			}

			return true;
		}
		finally
		{
			// Runs on every exit, including the early false return, so neither plaintext copy is
			// left in memory.
			Marshal.ZeroFreeGlobalAllocUnicode(xptr);
			Marshal.ZeroFreeGlobalAllocUnicode(yptr);
		}
	}

	/// <summary>
	/// XORs all UTF-16 code units together and returns 0 for null. For example, "ab" gives 0x61 ^
	/// 0x62 = 0x03. Character order doesn't change the result.
	/// </summary>
	protected static int GetHashCode(SecureString secureString)
	{
		if (secureString == null)
		{
			return 0;
		}

		int hashCode = 0;
		IntPtr ptrStr = IntPtr.Zero;
		try
		{
			ptrStr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
			for (int i = 0; i < 2 * secureString.Length; i += 2)
			{
				var ch = Marshal.ReadInt16(ptrStr, i);
				hashCode ^= ch;
			}

		}
		finally
		{
			Marshal.ZeroFreeGlobalAllocUnicode(ptrStr);
		}


		return hashCode;
	}

	protected abstract NetworkCredential ToNetworkCredentials();
}
