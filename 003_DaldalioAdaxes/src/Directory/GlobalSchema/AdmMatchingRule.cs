/*
 * Presents one schema matching rule through the ADSI matching-rule interface, reading only its OID
 * and name.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

/// <summary>
/// Name is not overridden here, so like every other inherited IADs member it keeps the base
/// behaviour of throwing NotImplementedException.
/// </summary>
internal class AdmMatchingRule : global::Daldalio.Adaxes.Directory.GlobalSchema.AdsNotImplemented,  global::Daldalio.Adaxes.Interop.Adsi.Schema.IAdmMatchingRule,  global::Daldalio.Adaxes.Interop.Adsi.IADs
{
	private readonly global::Daldalio.Adaxes.Directory.Schema.MatchingRule matchingRule;
	public AdmMatchingRule( global::Daldalio.Adaxes.Directory.Schema.MatchingRule matchingRule)
	{
		if (matchingRule == null)
		{
			throw new global::System.ArgumentNullException("matchingRule");
		}
		this.matchingRule = matchingRule;
	}

	public string ObjectIdentifier
	{
		get
		{
			return this.matchingRule.Oid;
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string DisplayName
	{
		get
		{
			return this.matchingRule.Name;
		}
		set
		{
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Syntax and every setter throw NotImplementedException, and Qualifiers throws
	/// NotSupportedException, so only ObjectIdentifier and DisplayName return values.
	/// </summary>
	public string Syntax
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

	public global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection Qualifiers()
	{
		throw new global::System.NotSupportedException();
	}

}

}
