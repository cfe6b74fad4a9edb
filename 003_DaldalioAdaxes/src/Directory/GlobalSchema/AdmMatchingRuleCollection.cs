/*
 * Serves a list of matching rules as an ADSI collection that can be searched by either OID or
 * name. Count and enumeration read the list in order. Lookups go through a dictionary that is
 * built lazily on the first GetObject call.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmMatchingRuleCollection : global::Daldalio.Adaxes.Directory.GlobalSchema.SchemaItemsCollection
{
	private readonly global::System.Collections.Generic.IReadOnlyList<global::Daldalio.Adaxes.Directory.Schema.MatchingRule> matchingRules;
	private global::System.Collections.Generic.Dictionary<string, global::Daldalio.Adaxes.Directory.Schema.MatchingRule> matchingRulesMap;
	public AdmMatchingRuleCollection( global::System.Collections.Generic.IReadOnlyList<global::Daldalio.Adaxes.Directory.Schema.MatchingRule> matchingRules)
	{
		if (matchingRules == null)
		{
			throw new global::System.ArgumentNullException("matchingRules");
		}
		this.matchingRules = matchingRules;
	}

	public override int Count
	{
		get
		{
			return this.matchingRules.Count;
		}
	}

	/// <summary>
	/// Each rule is stored twice, under its OID and under its name, which is why the capacity is
	/// twice the list size. Keys compare ordinally and ignore case, so a name that differs only in
	/// case still finds its rule.
	/// </summary>
	private global::System.Collections.Generic.Dictionary<string, global::Daldalio.Adaxes.Directory.Schema.MatchingRule> MatchingRulesMap
	{
		get
		{
			if (this.matchingRulesMap == null)
			{
				this.matchingRulesMap = new global::System.Collections.Generic.Dictionary<string, global::Daldalio.Adaxes.Directory.Schema.MatchingRule>(this.matchingRules.Count*2, global::System.StringComparer.OrdinalIgnoreCase);
				foreach ( global::Daldalio.Adaxes.Directory.Schema.MatchingRule rule in this.matchingRules)
				{
					// Dictionary.Add throws ArgumentException when two keys collide ignoring case,
					// for example two rules with the same name, or a name equal to another rule's
					// OID.
					this.matchingRulesMap.Add(rule.Oid, rule);
					this.matchingRulesMap.Add(rule.Name, rule);
				}
			}
			return this.matchingRulesMap;
		}
	}

	public override object GetObject( string itemName)
	{
		global::Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");
		global::Daldalio.Adaxes.Directory.Schema.MatchingRule element;
		if (this.MatchingRulesMap.TryGetValue(itemName, out element))
		{
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmMatchingRule(element);
		}
		else
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463164).CreateException();
		}
	}

	public override global::System.Collections.IEnumerator GetEnumerator()
	{
		// The enumerator reads the list, so each rule is yielded once even though the map holds it
		// under two keys.
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmMatchingRuleEnumerator(this.matchingRules);
	}

}

}
