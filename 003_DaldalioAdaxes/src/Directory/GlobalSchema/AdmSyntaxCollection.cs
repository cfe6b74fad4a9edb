/*
 * Serves a list of syntaxes as an ADSI collection searched by syntax display name. Count and
 * enumeration read the list. GetObject parses the name with
 * AdmSchemaSyntaxDisplayName.ToAttributeSyntax and looks up the resulting type in a map built
 * lazily on first use.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmSyntaxCollection : global::Daldalio.Adaxes.Directory.GlobalSchema.SchemaItemsCollection
{
	private readonly global::System.Collections.Generic.IReadOnlyList<global::Daldalio.Adaxes.Directory.Schema.Syntax> syntaxes;
	private global::System.Collections.Generic.Dictionary<global::Daldalio.Adaxes.Directory.Schema.SyntaxType, global::Daldalio.Adaxes.Directory.Schema.Syntax> syntaxesMap;
	public AdmSyntaxCollection( global::System.Collections.Generic.IReadOnlyList<global::Daldalio.Adaxes.Directory.Schema.Syntax> syntaxes)
	{
		if (syntaxes == null)
		{
			throw new global::System.ArgumentNullException("syntaxes");
		}
		this.syntaxes = syntaxes;
	}

	public override int Count
	{
		get
		{
			return this.syntaxes.Count;
		}
	}

	/// <summary>
	/// The map is filled in a local dictionary and stored only after every syntax has been added.
	/// Dictionary.Add throws if two syntaxes share a type; the field then stays null, so the next
	/// call rebuilds from scratch.
	/// </summary>
	private global::System.Collections.Generic.Dictionary<global::Daldalio.Adaxes.Directory.Schema.SyntaxType, global::Daldalio.Adaxes.Directory.Schema.Syntax> SyntaxesMap
	{
		get
		{
			if (this.syntaxesMap == null)
			{
				global::System.Collections.Generic.Dictionary<global::Daldalio.Adaxes.Directory.Schema.SyntaxType, global::Daldalio.Adaxes.Directory.Schema.Syntax> syntaxesMap = new global::System.Collections.Generic.Dictionary<global::Daldalio.Adaxes.Directory.Schema.SyntaxType, global::Daldalio.Adaxes.Directory.Schema.Syntax>(this.syntaxes.Count);
				foreach ( global::Daldalio.Adaxes.Directory.Schema.Syntax syntax in this.syntaxes)
				{
					syntaxesMap.Add(syntax.Type, syntax);
				}
				this.syntaxesMap = syntaxesMap;
				return syntaxesMap;
			}
			return this.syntaxesMap;
		}
	}

	public override object GetObject( string itemName)
	{
		if (itemName == null)
		{
			throw new global::System.ArgumentNullException("itemName");
		}
		// Several names resolve to one type, so IA5String and PrintableString both find the
		// PrintableString syntax. An unrecognised name becomes Unknown, which is found only if the
		// list holds a syntax of that type.
		global::Daldalio.Adaxes.Directory.Schema.SyntaxType syntaxType = global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSchemaSyntaxDisplayName.ToAttributeSyntax(itemName);
		global::Daldalio.Adaxes.Directory.Schema.Syntax element;
		if (this.SyntaxesMap.TryGetValue(syntaxType, out element))
		{
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSyntax(element);
		}
		else
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463164).CreateException();
		}
	}

	public override global::System.Collections.IEnumerator GetEnumerator()
	{
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSyntaxEnumerator(this.syntaxes);
	}

}

}
