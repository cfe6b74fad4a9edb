using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
	internal partial class DetectPatternContext
	{
		/// <summary>
		/// Succeeds when the parameter is bound to text that is exactly one valid value reference
		/// (such as "%adm-CurrentDateTime[-30]%"), and only where the parsing context allows value
		/// references; plain text, several items or an invalid reference give false.
		/// </summary>
		public bool TryGetParameterAsValueReference(string paramName, out ValueReference value)
		{
			value = null;
			if (!TryGetParameter(paramName, out string strValue) || string.IsNullOrEmpty(strValue))
			{
				return false;
			}

			if (!parsingContext.ValueReferencesAllowed || !ValueReferenceExpression.ContainsValueReferences(strValue))
			{
				return false;
			}

			var expression = new ValueReferenceExpression(strValue);
			if (expression.Items.Count != 1 || !expression.Items[0].IsValid || expression.Items[0].ValueReference == null)
			{
				return false;
			}

			value = expression.Items[0].ValueReference;
			return true;
		}
	}
}
