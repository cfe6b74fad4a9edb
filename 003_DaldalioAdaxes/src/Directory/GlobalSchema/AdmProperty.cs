/*
 * Presents one directory attribute type through the ADSI property and schema-object interfaces,
 * answering each read from the wrapped AttributeType. Ranges come from RangeUpper and RangeLower,
 * and the syntax name comes from AdmSchemaSyntaxDisplayName. The search flags are rebuilt from
 * ShouldCopy. All setters throw NotImplementedException.
 */
using Daldalio.Adaxes.Directory.ServerInfo;
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmProperty : global::Daldalio.Adaxes.Directory.GlobalSchema.AdsNotImplemented,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmProperty2,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmProperty,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IADsProperty,  global::Daldalio.Adaxes.Interop.Adsi.IADs,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmSchemaObject
{
	private readonly global::Daldalio.Adaxes.Directory.Schema.AttributeType attributeType;
	public AdmProperty( global::Daldalio.Adaxes.Directory.Schema.AttributeType attributeType)
	{
		if (attributeType == null)
		{
			throw new global::System.ArgumentNullException("attributeType");
		}
		this.attributeType = attributeType;
	}

	/// <summary>
	/// True exactly when MaxRange returns a value instead of throwing; HasMinRange does the same
	/// for MinRange.
	/// </summary>
	public bool HasMaxRange
	{
		get
		{
			return this.attributeType.RangeUpper.HasValue;
		}
	}

	public bool HasMinRange
	{
		get
		{
			return this.attributeType.RangeLower.HasValue;
		}
	}

	public int SearchFlags
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmProperty.GetToSearchFlags(this.attributeType);
		}
	}

	/// <summary>
	/// Fixed at false for every attribute, just as SystemFlags is always 0; neither one reads the
	/// attribute type.
	/// </summary>
	public bool InGlobalCatalog
	{
		get
		{
			return false;
		}
	}

	public bool IsHumanReadable
	{
		get
		{
			return this.attributeType.Syntax.IsHumanReadable;
		}
	}

	public string SchemaGuid
	{
		get
		{
			// Format B gives the GUID as hyphenated hex groups enclosed in braces.
			return this.attributeType.Guid.ToString("B");
		}
	}

	public string LdapDisplayName
	{
		get
		{
			return this.attributeType.Name;
		}
	}

	public string AdminDisplayName
	{
		get
		{
			return this.attributeType.DisplayName;
		}
	}

	public int SystemFlags
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// True only when the attribute can be written neither later nor at creation. CanWrite false
	/// with CanWriteOnCreate true gives false; both false gives true.
	/// </summary>
	public bool SystemOnly
	{
		get
		{
			if (!this.attributeType.CanWrite)
			{
				return !this.attributeType.CanWriteOnCreate;
			}
			else
			{
				return false;
			}
		}
	}

	public DirectoryTypes DirectoryType
	{
		get
		{
			return this.attributeType.DirectoryType;
		}
	}

	public string OID
	{
		get
		{
			return this.attributeType.Oid;
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string Syntax
	{
		get
		{
			// Maps the syntax type to its display name; for example, Int64QuantifiedSize gives
			// INTEGER8 and Sid gives OctetString.
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.ToString(this.attributeType.Syntax.Type);
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public int MaxRange
	{
		get
		{
			int? rangeUpper = this.attributeType.RangeUpper;
			// With no upper bound the getter throws a COM exception built from a fixed error code,
			// so check HasMaxRange first. MinRange follows the same pattern.
			if (rangeUpper.HasValue)
			{
				return rangeUpper.GetValueOrDefault();
			}
			else
			{
				throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463155).CreateException();
			}
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public int MinRange
	{
		get
		{
			int? rangeLower = this.attributeType.RangeLower;
			if (rangeLower.HasValue)
			{
				return rangeLower.GetValueOrDefault();
			}
			else
			{
				throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463155).CreateException();
			}
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public bool MultiValued
	{
		get
		{
			return !this.attributeType.SingleValued;
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Qualifiers()
	{
		throw new global::System.NotSupportedException();
	}

	/// <summary>
	/// Overrides the throwing base Name with the attribute's name, the same value that
	/// LdapDisplayName returns.
	/// </summary>
	public override string Name
	{
		get
		{
			return this.attributeType.Name;
		}
	}

	/// <summary>
	/// Only the CopyValue flag can be set, and only when ShouldCopy is true; otherwise the result
	/// is the integer value of NtdsSearchFlags.None.
	/// </summary>
	private static int GetToSearchFlags( global::Daldalio.Adaxes.Directory.Schema.AttributeType attributeType)
	{
		global::Daldalio.Adaxes.Directory.ServerInfo.NtdsSearchFlags searchFlags = global::Daldalio.Adaxes.Directory.ServerInfo.NtdsSearchFlags.None;
		if (attributeType.ShouldCopy)
		{
			searchFlags = searchFlags | global::Daldalio.Adaxes.Directory.ServerInfo.NtdsSearchFlags.CopyValue;
		}
		return (int)searchFlags;
	}

}

}
