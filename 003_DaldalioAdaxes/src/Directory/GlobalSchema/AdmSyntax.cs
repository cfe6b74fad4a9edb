/*
 * Presents one schema syntax through the ADSI syntax interface, deriving its object identifier
 * from the syntax type and passing IsHumanReadable through. The Xom members, OleAutoDataType and
 * Qualifiers throw NotSupportedException. The inherited IADs members throw
 * NotImplementedException, including Name, which this class does not override.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmSyntax : global::Daldalio.Adaxes.Directory.GlobalSchema.AdsNotImplemented,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmSyntax,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IADsSyntax,  global::Daldalio.Adaxes.Interop.Adsi.IADs
{
	private readonly global::Daldalio.Adaxes.Directory.Schema.Syntax syntax;
	public AdmSyntax( global::Daldalio.Adaxes.Directory.Schema.Syntax syntax)
	{
		if (syntax == null)
		{
			throw new global::System.ArgumentNullException("syntax");
		}
		this.syntax = syntax;
	}

	public string ObjectIdentifier
	{
		get
		{
			// CaseExactString, PrintableString and NumericString are matched on the exact type
			// first, so each gets its own identifier before the type is reduced to its base
			// syntax.
			switch (this.syntax.Type)
			{
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.CaseExactString:
				return "2.5.5.3";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.PrintableString:
				return "2.5.5.5";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.NumericString:
				return "2.5.5.6";
			}
			// Every other type is answered by its base syntax from GetBaseSyntax; for example, a
			// type whose base syntax is Int64 returns 2.5.5.16.
			switch (global::Daldalio.Adaxes.Directory.Schema.SyntaxTypeExtensions.GetBaseSyntax(this.syntax.Type))
			{
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Binary:
				return "2.5.5.10";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Boolean:
				return "2.5.5.8";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DateTime:
				return "2.5.5.11";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DN:
				return "2.5.5.1";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.String:
				return "2.5.5.12";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int32:
				return "2.5.5.9";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Int64:
				return "2.5.5.16";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DNWithString:
				return "2.5.5.14";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.DNWithBinary:
				return "2.5.5.7";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.SecurityDescriptor:
				return "2.5.5.15";
			case global::Daldalio.Adaxes.Directory.Schema.SyntaxType.Sid:
				return "2.5.5.17";
			// Any base syntax not listed above makes the getter throw NotSupportedException, so
			// callers reading this for arbitrary types must handle that exception.
			default:
				throw new global::System.NotSupportedException();
			}
		}
	}

	public int XomSyntax
	{
		get
		{
			throw new global::System.NotSupportedException();
		}
	}

	public string XomClass
	{
		get
		{
			throw new global::System.NotSupportedException();
		}
	}

	public bool IsHumanReadable
	{
		get
		{
			return this.syntax.IsHumanReadable;
		}
	}

	public global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Qualifiers()
	{
		throw new global::System.NotSupportedException();
	}

	public int OleAutoDataType
	{
		get
		{
			throw new global::System.NotSupportedException();
		}
		set
		{
			throw new global::System.NotSupportedException();
		}
	}

}

}
