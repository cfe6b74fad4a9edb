/*
 * Binds the displayNamePrintable property as a string parameter whose resolved values are passed
 * through SimpleDisplayNameValidator.RemoveInvalidChars.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using System.Collections.Generic;
	
	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Utils.ValueReferences;

	[Serializable]
	internal class SimpleDisplayNameParameter : StringValueExchangeParameter
	{
		public SimpleDisplayNameParameter()
			: base("displayNamePrintable")
		{
		}

		protected override object ResolveValueReferences(
			object valueToResolve,
			ResolveValueReferenceContext context,
			string parameterDisplayNameArg,
			List<string> warnings)
		{
			var result = base.ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);

			var stringValue = result as string;
			// Null, empty and non-string results from the base resolver pass through unchanged.
			// Cleaning runs after value references are resolved, so substituted text is cleaned
			// too.
			if (!string.IsNullOrEmpty(stringValue))
			{
				result = SimpleDisplayNameValidator.RemoveInvalidChars(stringValue);
			}

			return result;
		}
	}
}
