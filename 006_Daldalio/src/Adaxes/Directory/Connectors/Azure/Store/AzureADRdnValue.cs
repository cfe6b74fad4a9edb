/*
 * Builds and splits relative-name values made of a display name, the separator and the object ID
 * written as a 32-digit hex GUID. Create reads the name from a directory object, ToString
 * assembles the value within the naming attribute's schema length limit, and the Extract methods
 * split a value at its first separator.
 */
using System;
using System.Text;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store;

/// <summary>
/// Derived RDN attribute value for an Azure AD object.
/// </summary>
internal sealed class AzureADRdnValue
{
	private readonly string objectId;
	private readonly string displayName;
	private string rdnType;

	public AzureADRdnValue(string objectId, string displayName, string rdnType)
	{
		this.objectId = objectId;
		this.displayName = displayName;
		this.rdnType = rdnType;
	}

	/// <summary>
	/// Returns null for an object without a nonempty display name.
	/// </summary>
	public static AzureADRdnValue Create(DirectoryObject azureADObj)
	{
		string displayName = null;

		if (azureADObj is User user)
			displayName = user.DisplayName;
		else if (azureADObj is Group group)
			displayName = group.DisplayName;
		else if (azureADObj.TryGetAdditionalProperty("displayName", out string adProp))
			displayName = adProp;

		if (string.IsNullOrEmpty(displayName))
			return null;

		return new AzureADRdnValue(azureADObj.Id, displayName, "cn");
	}

	/// <summary>
	/// Returns null for a null DN or a leaf value with no separator.
	/// </summary>
	public static string ExtractAzureId(DN dn)
	{
		if (dn == null)
			return null;

		string rdnValue = dn.Leaf.Value;
		var pos = rdnValue.IndexOf(Separator, StringComparison.Ordinal);

		if (pos >= 0)
			return rdnValue[(pos + Separator.Length)..];

		return null;
	}

	/// <summary>
	/// For example, "Ann|ID:abc" gives "Ann"; with no separator the value is returned whole.
	/// </summary>
	public static string ExtractDisplayName(string rdnValue)
	{
		if (string.IsNullOrEmpty(rdnValue))
			return rdnValue;

		int pos = rdnValue.IndexOf(Separator, StringComparison.Ordinal);

		if (pos < 0)
			return rdnValue;

		return rdnValue[..pos];
	}

	/// <summary>
	/// The ID compares case-insensitively and the name exactly; rdnType is ignored, as in
	/// GetHashCode.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is null)
			return false;

		if (ReferenceEquals(this, obj))
			return true;

		if (obj.GetType() != this.GetType())
			return false;

		var other = (AzureADRdnValue)obj;

		return
			StringComparer.OrdinalIgnoreCase.Equals(objectId, other.objectId) &&
			StringComparer.Ordinal.Equals(displayName, other.displayName);
	}

	public override int GetHashCode()
	{
		return
			StringComparer.OrdinalIgnoreCase.GetHashCode(objectId) * 397 ^
			StringComparer.Ordinal.GetHashCode(displayName);
	}

	public override string ToString()
	{
		int? maxLength = GetMaxLength();
		var idString = AzureADUtils.ToObjectGuid(objectId).ToString("N");
		var rdn = new StringBuilder(displayName.Length + Separator.Length + idString.Length);

		foreach (var ch in displayName)
		{
			// Control characters are dropped without counting toward the limit.
			if (char.IsControl(ch))
				continue;

			// With a limit of 64, the 4-character separator and the 32-digit ID leave at most 28
			// name characters.
			var newLength = rdn.Length + Separator.Length + idString.Length;

			if (maxLength.HasValue && newLength == maxLength)
				break;

			rdn.Append(ch);
		}

		rdn.Append(Separator);
		rdn.Append(idString);
		return rdn.ToString();
	}

	/// <summary>
	/// A null RangeUpper means no length limit.
	/// </summary>
	private int? GetMaxLength()
	{
		return ServerInfoFactory
			.GetBackendServerInfo()
			.DirectorySchema
			.GetAttributeType(rdnType)
			.RangeUpper;
	}

	public string ObjectId => objectId;
	public string DisplayName => displayName;
	public const string Separator = "|ID:";
}
