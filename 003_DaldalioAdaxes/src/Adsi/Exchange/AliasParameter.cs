using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A COM-visible string Exchange parameter with alias values. The values are validated before they are assigned. 
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AliasParameter : StringValueExchangeParameter
	{
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		public AliasParameter()
			: base("mailNickname")
		{
		}

		#region ExchangeParameter Members.

		/// <summary>
		/// Characters not allowed in an alias are stripped after resolution, because a substituted
		/// value may contain any characters; null or empty results are returned unchanged.
		/// </summary>
		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			object result = base.ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
			string alias = result as string;
			if (!string.IsNullOrEmpty(alias))
				result = AliasValidator.RemoveInvalidCharsFromAlias(alias);

			return result;
		}
		
		#endregion ExchangeParameter Members.
	}
}
