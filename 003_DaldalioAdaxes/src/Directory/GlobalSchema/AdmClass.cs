namespace Daldalio.Adaxes.Directory.GlobalSchema
{

/// <summary>
/// Scripting view of one object class. Values are derived from ObjectClass; every setter throws
/// the ADSI "property not supported" error, and FindAttributes and Qualifiers are not implemented.
/// </summary>
internal class AdmClass : global::Daldalio.Adaxes.Directory.GlobalSchema.AdsNotImplemented,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmClass,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IADsClass,  global::Daldalio.Adaxes.Interop.Adsi.IADs,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmSchemaObject
{
	// E_ADS_PROPERTY_NOT_SUPPORTED (0x80005006).
	private const int E_ADS_PROPERTY_NOT_SUPPORTED = -2147463162;

	private readonly global::Daldalio.Adaxes.Directory.Schema.ObjectClass objectClass;
	private readonly global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema;
	public AdmClass( global::Daldalio.Adaxes.Directory.Schema.ObjectClass objectClass,  global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema)
	{
		if (objectClass == null)
		{
			throw new global::System.ArgumentNullException("objectClass");
		}
		if (schema == null)
		{
			throw new global::System.ArgumentNullException("schema");
		}
		this.objectClass = objectClass;
		this.schema = schema;
	}

	public override string Name
	{
		get
		{
			return this.objectClass.Name;
		}
	}

	public string Rdn
	{
		get
		{
			return this.objectClass.RdnAttribute.ItemName;
		}
	}

	public string DefaultSecurityDescriptor
	{
		get
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection FindAttributes(int queryCriteria)
	{
		throw new global::System.NotImplementedException();
	}

	public string PrimaryInterface
	{
		get
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public string CLSID
	{
		get
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public string OID
	{
		get
		{
			return this.objectClass.Oid;
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public bool Abstract
	{
		get
		{
			return this.objectClass.Kind == global::Daldalio.Adaxes.Directory.ObjectClassKind.Abstract;
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public bool Auxiliary
	{
		get
		{
			return this.objectClass.Kind == global::Daldalio.Adaxes.Directory.ObjectClassKind.Auxiliary;
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object MandatoryProperties
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.RequiredAttributes);
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object OptionalProperties
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.OptionalAttributes);
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object NamingProperties
	{
		get
		{
			return this.objectClass.RdnAttribute.ItemName;
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object DerivedFrom
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.Superiors);
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object AuxDerivedFrom
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.AuxiliaryClasses);
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object PossibleSuperiors
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.PossibleSuperiors);
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public object Containment
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.PossibleInferiors);
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public bool Container
	{
		get
		{
			return this.objectClass.PossibleInferiors.Count > 0;
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public string HelpFileName
	{
		get
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public int HelpFileContext
	{
		get
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
		set
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
		}
	}

	public global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Qualifiers()
	{
		throw new global::System.NotImplementedException();
	}

	public string SchemaGuid
	{
		get
		{
			// The "B" format gives the GUID in braces, as AdmProperty does.
			return this.objectClass.Guid.ToString("B");
		}
	}

	public string LdapDisplayName
	{
		get
		{
			return this.objectClass.Name;
		}
	}

	public string AdminDisplayName
	{
		get
		{
			return this.objectClass.DisplayName;
		}
	}

	public int SystemFlags
	{
		get
		{
			// Always 0, as for AdmProperty. No system flags are exposed.
			return 0;
		}
	}

	public bool SystemOnly
	{
		get
		{
			return this.objectClass.IsSystemOnly;
		}
	}

	public DirectoryTypes DirectoryType
	{
		get
		{
			return this.objectClass.DirectoryType;
		}
	}

	/// <summary>
	/// The names of the referenced schema items, as the object array an ADSI multi-valued property
	/// returns.
	/// </summary>
	private static object[] GetNames( global::System.Collections.Generic.IReadOnlyList<global::Daldalio.Adaxes.Directory.Schema.DirectorySchemaItemRef> items)
	{
		object[] names = new object[items.Count];
		for (int i = 0; i < items.Count; i++)
		{
			names[i] = items[i].ItemName;
		}
		return names;
	}

}

}
