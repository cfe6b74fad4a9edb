/*
 * Exposes every object class of a directory schema as an ADSI-style read-only collection. Count
 * and enumeration read schema.ObjectClasses, and a lookup by name resolves the class through
 * AdmServiceSchema.GetObjectClass. Each hit is wrapped in a new AdmClass that also carries the
 * schema.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmClassCollection : global::Daldalio.Adaxes.Directory.GlobalSchema.SchemaItemsCollection
{
	private readonly global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema;
	public AdmClassCollection( global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema)
	{
		if (schema == null)
		{
			throw new global::System.ArgumentNullException("schema");
		}
		this.schema = schema;
	}

	public override int Count
	{
		get
		{
			return this.schema.ObjectClasses.Count;
		}
	}

	/// <summary>
	/// Gives subclasses the schema passed to the constructor, so their AdmClass wrappers get the
	/// same schema context as the ones built here.
	/// </summary>
	protected global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema NtdsSchema
	{
		get
		{
			return this.schema;
		}
	}

	public override object GetObject( string itemName)
	{
		global::Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass(global::Daldalio.Adaxes.Adsi.AdmServiceSchema.GetObjectClass(this.schema, itemName, false), this.schema);
	}

	public override global::System.Collections.IEnumerator GetEnumerator()
	{
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClassEnumerator(this.schema.ObjectClasses, this.schema);
	}

}

}
