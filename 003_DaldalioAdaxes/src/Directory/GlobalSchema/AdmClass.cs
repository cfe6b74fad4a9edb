/*
 * Adapts a schema ObjectClass to the ADSI class-schema interfaces for scripting callers. Most
 * getters read one field of the object class, or turn one of its lists of schema item references
 * into an object array of names through GetNames. FindAttributes and Container ask the schema's
 * query object instead, since they need the class hierarchy walked. Both references are set once
 * in the constructor, so an instance always reflects the schema it was built over. Members with no
 * backing data return fixed values or throw.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

/// <summary>
/// Scripting view of one object class, the counterpart of AdmProperty. Values are derived from
/// ObjectClass and the schema it belongs to, and every setter throws.
/// </summary>
internal class AdmClass : global::Daldalio.Adaxes.Directory.GlobalSchema.AdsNotImplemented,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmClass,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IADsClass,  global::Daldalio.Adaxes.Interop.Adsi.IADs,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmSchemaObject
{
	private readonly global::Daldalio.Adaxes.Directory.Schema.ObjectClass objectClass;
	private readonly global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema;
	/// <summary>
	/// Both arguments are required; a null one throws ArgumentNullException before any field is
	/// assigned.
	/// </summary>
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

	/// <summary>
	/// The attribute name comes from the class's RDN attribute reference; NamingProperties returns
	/// the same name.
	/// </summary>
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
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// The attributes of this class that the query criteria select, read from the schema the way
	/// AdmServiceSchema.QueryProperties reads them for a set of classes.
	/// </summary>
	public global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection FindAttributes(int queryCriteria)
	{
		// The one integer criteria value is translated twice: once into the options that choose
		// which attributes the hierarchy query collects, once into the form (object, GUID or OID)
		// the returned collection presents them in.
		global::Daldalio.Adaxes.Directory.Schema.QueryAttributeOptions queryOptions = global::Daldalio.Adaxes.Adsi.AdmServiceSchema.TranslateQueryCriteria((global::Daldalio.Adaxes.Interop.Adsi.Schema.ADM_ATTRIBUTESQUERY_ENUM)queryCriteria);
		global::Daldalio.Adaxes.Directory.GlobalSchema.ResultKind resultKind = global::Daldalio.Adaxes.Adsi.AdmServiceSchema.TrnaslateResultKind((global::Daldalio.Adaxes.Interop.Adsi.Schema.ADM_ATTRIBUTESQUERY_ENUM)queryCriteria);
		global::System.Collections.Generic.List<global::Daldalio.Adaxes.Directory.Schema.AttributeType> attributeTypes = new global::System.Collections.Generic.List<global::Daldalio.Adaxes.Directory.Schema.AttributeType>();
		// A collected name the schema cannot resolve is skipped instead of failing the call, so
		// the collection can hold fewer items than the query returned names.
		foreach (string attributeName in this.schema.GetQueries().CollectAttributes(this.objectClass.Name, queryOptions))
		{
			global::Daldalio.Adaxes.Directory.Schema.AttributeType attributeType = this.schema.TryGetAttributeType(attributeName);
			if (attributeType != null)
			{
				attributeTypes.Add(attributeType);
			}
		}
		// The schema is handed on with the attribute types so that the collection can build its
		// items against the same schema.
		return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmPropertyCollection.CreateInstance(this.schema, attributeTypes, resultKind);
	}

	public string PrimaryInterface
	{
		get
		{
			// The brace-formatted GUID of IADsClass, the primary interface of a class schema object.
			return typeof(global::Daldalio.Adaxes.Interop.Adsi.Schema.IADsClass).GUID.ToString("B");
		}
	}

	public string CLSID
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
		set
		{
			throw new global::System.NotImplementedException();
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
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Abstract and Auxiliary each compare the single Kind value, so at most one of them is true,
	/// and a structural class reports false for both.
	/// </summary>
	public bool Abstract
	{
		get
		{
			return this.objectClass.Kind == global::Daldalio.Adaxes.Directory.ObjectClassKind.Abstract;
		}
		set
		{
			throw new global::System.NotImplementedException();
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
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Read straight from the class's RequiredAttributes list, with no schema query, unlike
	/// FindAttributes.
	/// </summary>
	public object MandatoryProperties
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.RequiredAttributes);
		}
		set
		{
			throw new global::System.NotImplementedException();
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
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Unlike the other list-valued properties, this returns a single string, not an object array.
	/// </summary>
	public object NamingProperties
	{
		get
		{
			return this.objectClass.RdnAttribute.ItemName;
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// The class's Superiors list; AuxDerivedFrom reads the separate AuxiliaryClasses list.
	/// </summary>
	public object DerivedFrom
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.Superiors);
		}
		set
		{
			throw new global::System.NotImplementedException();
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
			throw new global::System.NotImplementedException();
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
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Containment lists the possible inferiors, the reverse direction of PossibleSuperiors.
	/// </summary>
	public object Containment
	{
		get
		{
			return global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass.GetNames(this.objectClass.PossibleInferiors);
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public bool Container
	{
		get
		{
			// As for a class schema object in the directory: false when "leaf" is among the
			// superiors the schema collects for this class.
			return !this.schema.GetQueries().CollectSuperiors(this.objectClass.Name).Contains("leaf");
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Fixed values: an empty help file name and context 0, whatever the class.
	/// </summary>
	public string HelpFileName
	{
		get
		{
			return string.Empty;
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public int HelpFileContext
	{
		get
		{
			return 0;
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

	/// <summary>
	/// Passed through unchanged from the object class.
	/// </summary>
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
		// The output keeps the order of the input list; an empty list gives an empty array, not
		// null.
		object[] names = new object[items.Count];
		for (int i = 0; i < items.Count; i++)
		{
			names[i] = items[i].ItemName;
		}
		return names;
	}

}

}
